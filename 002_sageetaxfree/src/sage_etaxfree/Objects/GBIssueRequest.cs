using System.Collections.Generic;

namespace sage_etaxfree.Objects
{
    public class GBIssueRequest
    {
        public GBTraveller traveller { get; set; }
        public GBTrip trip { get; set; }
        /// <summary>
        /// This uses the Shop type, whose IDs are strings, not GBShop with integer IDs.
        /// </summary>
        public Shop shop { get; set; }
        public GBPurchase purchase { get; set; }
        public string shopInvoiceNumber { get; set; }
        public string externalDocumentReference { get; set; }
        public GBRefund refund { get; set; }
        public List<GBCustomParameter> customParameters { get; set; }
    }
}
