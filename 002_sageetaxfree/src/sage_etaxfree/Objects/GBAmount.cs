/*
 * Gross, net and VAT amounts as doubles, with no check between them.
 */
namespace sage_etaxfree.Objects
{
    public class GBAmount
    {
        public double grossAmount { get; set; }
        public double netAmount { get; set; }
        public double vatAmount { get; set; }
    }
}
