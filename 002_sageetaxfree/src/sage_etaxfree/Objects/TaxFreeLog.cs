using System;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// A log entry keyed by transaction document, serial and number, with integer request and
    /// response types and a log date.
    /// </summary>
    public class TaxFreeLog
    {
        public string TransDocument;
        public string TransSerial;
        public int TransDocNumber;
        public int RequestType;
        public int ResponseType;
        public DateTime LogDate;
    }
}
