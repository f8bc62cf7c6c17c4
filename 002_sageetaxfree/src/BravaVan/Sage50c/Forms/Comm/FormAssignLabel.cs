using System.Threading.Tasks;
using Newtonsoft.Json;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Providers;

namespace BravaVan.Sage50c.Forms.Comm
{
    /// <summary>
    /// Links a label to an item at the supplier. The item starts as the one given (empty in the
    /// POS) and can be typed.
    /// </summary>
    public class FormAssignLabel : FormLabelAction
    {
        public FormAssignLabel(ISmartApp smartApp, string id)
            : base(smartApp, id, "Atribuir etiqueta", "Atribuir", "ASSIGN", true)
        {
        }

        protected override Task<string> CallProvider(SolusSaaS provider, string company, string storeCode, string labelCode, string itemID)
        {
            // The supplier's assign list: one label with the articles it shows.
            string articleList = JsonConvert.SerializeObject(new
            {
                assignList = new[] { new { labelCode = labelCode, articleIdList = new[] { itemID } } }
            });
            return provider.AssignLabel(company, storeCode, articleList);
        }
    }
}
