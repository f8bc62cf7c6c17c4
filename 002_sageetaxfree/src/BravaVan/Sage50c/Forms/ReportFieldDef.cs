namespace BravaVan.Sage50c.Forms
{
    /// <summary>
    /// Describes one report field: its name, its description and whether it is shown.
    /// </summary>
    internal sealed class ReportFieldDef
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
    }
}
