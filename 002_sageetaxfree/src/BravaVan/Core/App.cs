using System;
using BravaVan.Sage50c.Forms;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Core
{
    /// <summary>
    /// Prepares the add-in when Sage starts it.
    /// </summary>
    public class App
    {
        public ISmartApp SmartApp { get; }
        public string AppName { get; }

        public App(ISmartApp smartApp, string appName)
        {
            SmartApp = smartApp;
            AppName = appName;
        }

        /// <summary>
        /// Creates the markdown tables and, with registerCodes, registers the active codes as POS
        /// functions for this session. A failure is logged and the start goes on.
        /// </summary>
        public void Initialize(bool registerCodes)
        {
            try
            {
                LabelStore.EnsureTables(SmartApp);
                if (registerCodes)
                    LabelStore.RegisterActive(SmartApp);
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(AppName + ": falha ao preparar as etiquetas de remarcação. " + ex.Message);
            }
        }
    }
}
