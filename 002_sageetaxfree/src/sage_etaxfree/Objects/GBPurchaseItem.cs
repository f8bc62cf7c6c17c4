using System.Collections.Generic;

namespace sage_etaxfree.Objects
{
    public class GBPurchaseItem
    {
        public int vatRate { get; set; }
        /// <summary>
        /// Quantity is a whole number, while unitQuantity below can hold fractions.
        /// </summary>
        public int quantity { get; set; }
        public double unitQuantity { get; set; }
        public string goodId { get; set; }
        public string goodDescription { get; set; }
        public string goodDetailDescription { get; set; }
        public string goodCategory { get; set; }
        public string goodCustomsClassification { get; set; }
        public string measurementUnit { get; set; }
        public string serialNumber { get; set; }
        public string productCode { get; set; }
        public GBAmount amount { get; set; }
        /// <summary>
        /// An untyped list, unlike the key/value GBCustomParameter list on GBIssueRequest.
        /// </summary>
        public List<object> customParameters { get; set; }
    }
}
