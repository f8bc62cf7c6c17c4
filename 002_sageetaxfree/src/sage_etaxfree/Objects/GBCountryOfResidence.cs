namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Country of residence identified only by an integer numeric code.
    /// </summary>
    public class GBCountryOfResidence
    {
        public int numericCode { get; set; }
    }
}
