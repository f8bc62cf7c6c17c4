/*
 * Final destination country, given only by its two-letter code.
 */
namespace sage_etaxfree.Objects
{
    public class GBFinalDestinationCountry
    {
        public string alpha2Code { get; set; }
    }
}
