using System;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// Public fields for residence country code, name, birth date as a DateTime, integer Type,
    /// Number, country code and VAT number.
    /// </summary>
    public class TaxFreeFormValues
    {
        public string ResidenceCountryCode;
        public string Name;
        public DateTime BirthDate;
        public int Type;
        public string Number;
        public string CountryCode;
        public string VATNumber;
    }
}
