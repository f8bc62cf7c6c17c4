namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Links a transaction document, serial and number to a TaxFreeID, with a Valid flag.
    /// </summary>
    public class TaxFree
    {
        public string TransDocument;
        public string TransSerial;
        public int TransDocNumber;
        public int TaxFreeID;
        public bool Valid;
    }
}
