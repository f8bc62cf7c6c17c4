namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Holds the DebugWebServiceWindow flag and the IC2 string kept in Settings.GB.
    /// </summary>
    public class GBSettings
    {
        public bool DebugWebServiceWindow { get; set; }
        public string IC2 { get; set; }
    }
}
