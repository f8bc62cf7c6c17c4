/*
 * A token string together with an integer user status code.
 */
namespace sage_etaxfree.Objects
{
    public class GBAuthResponse
    {
        public string Token { get; set; }
        public int UserStatusCode { get; set; }
    }
}
