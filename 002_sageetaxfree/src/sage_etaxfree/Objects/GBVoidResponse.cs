using System;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// VoidSuccessful and ResultCode report the outcome; ResultMessage holds the service text.
    /// </summary>
    public class GBVoidResponse
    {
        public string ResultMessage { get; set; }
        public bool VoidSuccessful { get; set; }
        public int ResultCode { get; set; }
        public double TotalRefundAmount { get; set; }
        public double TotalGrossAmount { get; set; }
        public DateTime VoidDate { get; set; }
        public DateTime IssueDate { get; set; }
        public int TransactionID { get; set; }
    }
}
