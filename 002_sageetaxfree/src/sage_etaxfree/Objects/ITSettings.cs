namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Settings kept in Settings.IT: Username, Password, CustAccount, and the IC2 and WS strings.
    /// </summary>
    public class ITSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CustAccount { get; set; }
        public string IC2 { get; set; }
        public string WS { get; set; }
    }
}
