using System;

namespace BravaVan.Sage50c.Forms
{
    /// <summary>
    /// One markdown rule: a UX_SD_Tools_Header row of type 1 with its first tag row.
    /// </summary>
    internal sealed class LabelDef
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Sent as the RuleID parameter of the print request.
        /// </summary>
        public int TagId { get; set; }
        public string Tag { get; set; }
        public string Prefix { get; set; }
        /// <summary>1 percentage, 2 amount, 3 unit price.</summary>
        public int DiscountType { get; set; }
        public decimal Value { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int PriceLineId { get; set; }
        /// <summary>
        /// Holds a LayoutOption.Id; empty means no layout.
        /// </summary>
        public string LayoutToUse { get; set; }
        public int Days { get; set; }
        public string LayoutType { get; set; }
        /// <summary>
        /// Folder where the JSON print requests are written, one file per issued code.
        /// </summary>
        public string PathToRequest { get; set; }
        public string PathToLayout { get; set; }
        public string Query { get; set; }
    }

    /// <summary>
    /// An empty Id is the blank "no layout" choice of the rule grid.
    /// </summary>
    internal sealed class LayoutOption
    {
        public string Id { get; set; }
        public string Caption { get; set; }
        public string RepoType { get; set; }
    }

    internal sealed class PriceLineOption
    {
        public int Id { get; set; }
        public string Caption { get; set; }
    }
}
