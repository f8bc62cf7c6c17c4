/*
 * Inputs for an eligibility check: tourist country code, gross amount, credit card and sender ID.
 */
namespace sage_etaxfree.Objects
{
    public class GBEligibilityDetectionRequest
    {
        public int TouristCountryCode { get; set; }
        public double GrossAmount { get; set; }
        public string CreditCard { get; set; }
        public string SenderId { get; set; }
    }
}
