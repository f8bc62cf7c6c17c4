/*
 * Root settings object. It nests the GBSettings, ITSettings, PPSettings and TTSettings objects
 * alongside a provider name, active flags, integer choices and reader options.
 */
namespace sage_etaxfree.Objects
{
    public class Settings
    {
        public string PluginVersion { get; set; } = "05.2021.01";
        /// <summary>
        /// Each nested settings object is created by its initializer, so a new Settings starts with
        /// all four present rather than null.
        /// </summary>
        public GBSettings GB { get; set; } = new GBSettings();
        public ITSettings IT { get; set; } = new ITSettings();
        public PPSettings PP { get; set; } = new PPSettings();
        public TTSettings TT { get; set; } = new TTSettings();
        public string Provider { get; set; }
        public bool Active { get; set; }
        public bool GGCActive { get; set; }
        public int GGC { get; set; }
        public int TransactionType { get; set; }
        public int TransactionChoice { get; set; }
        public int GPrintSize { get; set; }
        public string TM05 { get; set; }
        public string TM99 { get; set; }
        public string TITM { get; set; }
        public bool GSystemCatalog { get; set; }
        public bool GPReader { get; set; }
        public string GPReaderModel { get; set; }
        public string GPReaderPort { get; set; }
        /// <summary>
        /// Defaults to true, while every other bool here defaults to false.
        /// </summary>
        public bool ShowWarningSmartETaxFreeVersion21_4_17 { get; set; } = true;
    }
}
