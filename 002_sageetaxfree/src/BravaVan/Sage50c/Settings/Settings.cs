using BravaVan.Sage50c.Forms.Providers;

namespace BravaVan.Sage50c.Settings
{
    /// <summary>
    /// The ConfGeneric BravaVan/Settings JSON: {"Stores":[...]}, one entry per store, in the shape
    /// the provider pages save (FormSolumSaaS.Store).
    /// </summary>
    public class RootObject : FormSolumSaaS.StoreData
    {
    }

    /// <summary>
    /// Name is the label field; Value the query column it is read from.
    /// </summary>
    public class Field : FormSolumSaaS.Field
    {
    }

    /// <summary>
    /// One row of Sage's ConfStores.
    /// </summary>
    public class ConfStore
    {
        public string StoreID { get; set; }
        public string Description { get; set; }
    }
}
