namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Refund settings: integer service ID, refund target, shop-takes-risk flag and traveller fee.
    /// </summary>
    public class GBRefund
    {
        public int serviceId { get; set; }
        public GBRefundTarget refundTarget { get; set; }
        public bool shopTakesRisk { get; set; }
        public GBTravellerFee travellerFee { get; set; }
    }
}
