namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Username, password and an integer token lifetime grouped as one request.
    /// </summary>
    public class GBAuthRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int TokenLifetime { get; set; }
    }
}
