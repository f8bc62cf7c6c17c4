namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Settings kept in Settings.PP: WS, StoreID, FiscalNumber and an IC2 string.
    /// </summary>
    public class PPSettings
    {
        public string WS { get; set; }
        public string StoreID { get; set; }
        public string FiscalNumber { get; set; }
        public string IC2 { get; set; }
    }
}
