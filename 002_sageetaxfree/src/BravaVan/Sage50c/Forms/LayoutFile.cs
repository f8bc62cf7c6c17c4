/*
 * Carries eight publicly settable values (strings, a 64-bit timestamp, raw bytes and an integer)
 * without logic or validation, so any can stay unset.
 */
using System;

namespace BravaVan.Sage50c.Forms
{
    sealed class LayoutFile
    {
        public string ItemID { get; set; }
        public string Type { get; set; }
        public string Descriptor { get; set; }
        public Int64 TimestampUTC { get; set; }
        /// <summary>
        /// The array reference is stored as given, so later changes to that array by its holder
        /// show through this property.
        /// </summary>
        public byte[] FileContent { get; set; }
        public int ProjectID { get; set; }
        public string JsonToSave { get; set; }

        public string Description { get; set; }
    }
}
