namespace sage_etaxfree.Objects
{
    /// <summary>
    /// A traveller fee: its amounts in a GBAmount and an integer VAT rate.
    /// </summary>
    public class GBTravellerFee
    {
        public GBAmount amount { get; set; }
        public int vatRate { get; set; }
    }
}
