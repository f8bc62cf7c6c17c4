namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Totals for one integer VAT rate, held in a GBTotalAmount.
    /// </summary>
    public class GBTotalsPerVat
    {
        public int vatRate { get; set; }
        public GBTotalAmount totalAmount { get; set; }
    }
}
