namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Shop and desk identifiers as integers, unlike Shop, which uses strings.
    /// </summary>
    public class GBShop
    {
        public int ShopID { get; set; }
        public int DeskID { get; set; }
    }
}
