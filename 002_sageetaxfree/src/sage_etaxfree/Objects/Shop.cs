namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Shop, desk and shop assistant identifiers, all as strings.
    /// </summary>
    public class Shop
    {
        public string shopId { get; set; }
        public string deskId { get; set; }
        public string shopAssistant { get; set; }
    }
}
