/*
 * Street, state, city and zip of an address, all kept as strings.
 */
namespace sage_etaxfree.Objects
{
    public class GBAddress
    {
        public string street { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string zip { get; set; }
    }
}
