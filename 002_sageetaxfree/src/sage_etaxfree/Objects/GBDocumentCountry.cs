/*
 * Country of a travel document, given as two-letter, three-letter, numeric and ICAO codes.
 */
namespace sage_etaxfree.Objects
{
    public class GBDocumentCountry
    {
        public string alpha2Code { get; set; }
        public string alpha3Code { get; set; }
        public int numericCode { get; set; }
        public string icaoCode { get; set; }
    }
}
