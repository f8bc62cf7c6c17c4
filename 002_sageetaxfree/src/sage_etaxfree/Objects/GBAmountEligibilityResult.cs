/*
 * Minimum and maximum amounts with their below-minimum and over-maximum values, all as integers.
 */
namespace sage_etaxfree.Objects
{
    public class GBAmountEligibilityResult
    {
        public int AmountBelowMinimum { get; set; }
        public int MinAmount { get; set; }
        public int AmountOverMaximum { set; get; }
        public int MaxAmount { get; set; }
    }
}
