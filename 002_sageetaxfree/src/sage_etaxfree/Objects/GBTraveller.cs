using System.Collections.Generic;

namespace sage_etaxfree.Objects
{
    public class GBTraveller
    {
        public GBAddress address { get; set; }
        public GBTravelDocument travelDocument { get; set; }
        public string gender { get; set; }
        public string title { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string taxRegistrationNumber { get; set; }
        public string mobileNumber { get; set; }
        public string email { get; set; }
        public string statusOfResidence { get; set; }
        public GBCountryOfResidence countryOfResidence { get; set; }
        /// <summary>
        /// Date of birth is a string here, while TaxFreeFormValues keeps BirthDate as a DateTime.
        /// </summary>
        public string dateOfBirth { get; set; }
        public GBNationality nationality { get; set; }
        public string travellerIdentifier { get; set; }
        /// <summary>
        /// An untyped list, unlike the key/value GBCustomParameter list on GBIssueRequest.
        /// </summary>
        public List<object> customParameters { get; set; }
    }
}
