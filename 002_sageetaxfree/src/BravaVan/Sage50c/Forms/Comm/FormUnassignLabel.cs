/*
 * Unassigns a label at the supplier through the FormLabelAction base; its CallProvider override
 * hands company, store and label code straight to the provider's UnassignLabel task.
 */
using System.Threading.Tasks;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Providers;

namespace BravaVan.Sage50c.Forms.Comm
{
    /// <summary>
    /// Frees a label from whatever item it shows at the supplier.
    /// </summary>
    public class FormUnassignLabel : FormLabelAction
    {
        public FormUnassignLabel(ISmartApp smartApp, string id)
            : base(smartApp, id, "Desatribuir etiqueta", "Desatribuir", "UNASSIGN", false)
        {
        }

        /// <summary>
        /// The item id plays no part here: the request names the label alone.
        /// </summary>
        protected override Task<string> CallProvider(SolusSaaS provider, string company, string storeCode, string labelCode, string itemID)
        {
            return provider.UnassignLabel(company, storeCode, labelCode);
        }
    }
}
