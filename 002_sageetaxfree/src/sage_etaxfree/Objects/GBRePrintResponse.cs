using System.Text;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Content is the document to print, to be read using MimeType and Encoding.
    /// </summary>
    public class GBRePrintResponse
    {
        public string NumericDocIdentifier { get; set; }
        public double TotalGrossAmount { get; set; }
        public string Content { get; set; }
        public string MimeType { get; set; }
        public string Encoding { get; set; }
    }
}
