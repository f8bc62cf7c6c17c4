using System.Collections.Generic;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Payment methods as strings, plus the list of receipts in a purchase.
    /// </summary>
    public class GBPurchase
    {
        public List<string> purchasePaymentMethod { get; set; }
        public List<GBReceipt> receipts { get; set; }
    }
}
