namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Gross, net and VAT totals as doubles, the same shape as GBAmount.
    /// </summary>
    public class GBTotalAmount
    {
        public double grossAmount { get; set; }
        public double netAmount { get; set; }
        public double vatAmount { get; set; }
    }
}
