namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Settings kept in Settings.TT: WS, username and password, email sender and recipient, host,
    /// port, subject, body and IC2.
    /// </summary>
    public class TTSettings
    {
        public string WS { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string EmailFrom { get; set; }
        public string EmailFromPassword { get; set; }
        public string EmailTo { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// Port is stored as a string, not a number.
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// SSL is an int defaulting to 1 rather than a bool.
        /// </summary>
        public int SSL { get; set; } = 1;
        public string Subject { get; set; }
        public string Body { get; set; }
        public string IC2 { get; set; }
    }
}
