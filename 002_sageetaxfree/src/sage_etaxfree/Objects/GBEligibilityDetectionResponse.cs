/*
 * Outcome of an eligibility check. It holds a response status, the GrossAmountEligibility,
 * CountyEligibility and CreditCardEligibility flags, and amount limits in a
 * GBAmountEligibilityResult.
 */
namespace sage_etaxfree.Objects
{
    public class GBEligibilityDetectionResponse
    {
        public bool ResponseStatus { get; set; }
        public bool GrossAmountEligibility { get; set; }
        public bool CountyEligibility { get; set; }
        public GBAmountEligibilityResult AmountEligibilityResult { get; set; }
        public bool CreditCardEligibility { get; set; }
    }
}
