using S50cBL22;
using S50cSys22;
using BravaVan.Sage50c.Forms.Settings;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.Handlers
{
    /// <summary>
    /// Puts the BravaVan settings page into Sage's parameters window, validates and saves it.
    /// </summary>
    class SystemInfoHandler
    {
        ExtenderEvents myEvents;
        FormConfig form;
        SettingsPanel panel;

        public ISmartApp SmartApp { get; set; }

        public SystemInfoHandler(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public void SetEventHandler(ExtenderEvents e)
        {
            myEvents = e;
            myEvents.OnInitialize += myEvents_OnInitialize;
            myEvents.OnValidating += myEvents_OnValidating;
            myEvents.OnSave += myEvents_OnSave;
        }

        private void myEvents_OnInitialize(object Sender, ExtenderEventArgs e)
        {
            // Shown once, unseen, so its Load reads the stores before the page moves to the panel.
            form = new FormConfig(SmartApp) { Opacity = 0 };
            form.Show();
            form.Hide();
            panel = new SettingsPanel("BravaVan", form);
            // The host adds the returned page to its parameters window.
            var result = new ExtendedPropertyList();
            result.set_Value("ChildPanel", panel);
            e.result.ResultData = result;
        }

        private void myEvents_OnValidating(object Sender, ExtenderEventArgs e)
        {
            form.FormIsValid(e.result);
        }

        private void myEvents_OnSave(object Sender, ExtenderEventArgs e)
        {
            panel.Save();
        }
    }
}
