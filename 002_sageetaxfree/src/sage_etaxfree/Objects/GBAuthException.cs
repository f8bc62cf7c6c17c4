/*
 * An integer status code together with its status text.
 */
namespace sage_etaxfree.Objects
{
    public class GBAuthException
    {
        public int status { get; set; }
        public string statusText { get; set; }
    }
}
