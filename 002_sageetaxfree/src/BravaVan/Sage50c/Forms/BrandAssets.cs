using System.Windows.Forms;

namespace BravaVan.Sage50c.Forms
{
    /// <summary>
    /// Assets visuais da marca JaldaZo.
    /// </summary>
    internal static class BrandAssets
    {
        /// <summary>
        /// Takes a form and an asset name but does nothing with them.
        /// </summary>
        public static void ApplyWindowIcon(Form form, string name)
        {
        }
    }
}
