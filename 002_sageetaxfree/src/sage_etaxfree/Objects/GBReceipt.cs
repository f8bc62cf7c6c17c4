using System.Collections.Generic;

namespace sage_etaxfree.Objects
{
    public class GBReceipt
    {
        public string receiptNumber { get; set; }
        /// <summary>
        /// The date is a plain string; this class applies no format to it.
        /// </summary>
        public string receiptDate { get; set; }
        public GBTotalAmount totalAmount { get; set; }
        public List<GBTotalsPerVat> totalsPerVat { get; set; }
        public List<GBPurchaseItem> purchaseItems { get; set; }
        public string till { get; set; }
        public string storeCode { get; set; }
        public string barcodeContent { get; set; }
    }
}
