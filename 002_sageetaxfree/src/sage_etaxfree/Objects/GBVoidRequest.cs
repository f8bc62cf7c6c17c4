namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Request to void a document: gross total, document identifier, credit note number, credit
    /// note printing flag and sender ID.
    /// </summary>
    public class GBVoidRequest
    {
        public double TotalGrossAmount { get; set; }
        public string DocIdentifier { get; set; }
        public string CreditNoteNumber { get; set; }
        public bool CreditNotePrinting { get; set; }
        public string SenderId { get; set; }
    }
}
