namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Gross total and document identifier for a reprint, together with a GBShop.
    /// </summary>
    public class GBRePrintRequest
    {
        public double TotalGrossAmount { get; set; }
        public string DocIdentifier { get; set; }
        public GBShop Shop { get; set; }
    }
}
