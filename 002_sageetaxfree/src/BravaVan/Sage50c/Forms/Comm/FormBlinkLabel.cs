using System.Threading.Tasks;
using Newtonsoft.Json;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Providers;

namespace BravaVan.Sage50c.Forms.Comm
{
    /// <summary>
    /// Makes a label's LED blink red for 10 seconds so it can be found on the shelf.
    /// </summary>
    public class FormBlinkLabel : FormLabelAction
    {
        public FormBlinkLabel(ISmartApp smartApp, string id)
            : base(smartApp, id, "Sinalizar etiqueta", "Sinalizar", "BLINK", false)
        {
        }

        protected override Task<string> CallProvider(SolusSaaS provider, string company, string storeCode, string labelCode, string itemID)
        {
            string jsonData = JsonConvert.SerializeObject(new[]
            {
                new { labelCode = labelCode, color = "RED", duration = "10s", patternId = 0, multiLed = false }
            });
            return provider.BlinkLabel(company, storeCode, jsonData);
        }
    }
}
