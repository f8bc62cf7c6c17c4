namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Refund target identified only by its refund method string.
    /// </summary>
    public class GBRefundTarget
    {
        public string refundMethod { get; set; }
    }
}
