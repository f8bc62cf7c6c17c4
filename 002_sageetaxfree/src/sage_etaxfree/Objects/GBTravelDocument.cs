namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Travel document type and number, with its country in a GBDocumentCountry.
    /// </summary>
    public class GBTravelDocument
    {
        public string documentType { get; set; }
        public string documentNumber { get; set; }
        public GBDocumentCountry documentCountry { get; set; }
    }
}
