using System;

namespace sage_etaxfree.Objects
{
    /// <summary>
    /// A Config string with its creation time and the creator's integer ID.
    /// </summary>
    public class TaxFreeSettings
    {
        public string Config;
        public DateTime CreatedAt;
        public int CreatedBy;
    }
}
