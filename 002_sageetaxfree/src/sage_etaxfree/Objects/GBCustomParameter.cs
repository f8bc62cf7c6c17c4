namespace sage_etaxfree.Objects
{
    /// <summary>
    /// One string key and string value pair for custom parameters.
    /// </summary>
    public class GBCustomParameter
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
