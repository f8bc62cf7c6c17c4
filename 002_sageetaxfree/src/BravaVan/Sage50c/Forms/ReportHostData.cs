using System;
using System.Globalization;
using System.Runtime.InteropServices;
using S50cUtil22;
using SmartFramework.Sage50c.Controllers;
using S50cDP22;

namespace BravaVan.Sage50c.Forms
{
    /// <summary>
    /// COM registado no DP do Sage. O motor chama requestingHostData para obter
    /// os dados de licença e empresa.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ReportHostData : IListenerReportFactory2, _IListenerReportFactory2
    {
        private readonly Engine _engine;
        private int _logged;

        internal ReportHostData(Engine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// Called by the report engine for each host data request; it never throws, since failures
        /// from the output collection are caught and only logged.
        /// </summary>
        public void requestingHostData(string vsDataID, int vlOptions, clsCollection voOutput)
        {
            var id = (vsDataID ?? string.Empty).Trim();
            // Only the first 40 requests are logged per instance, so repeated engine calls cannot
            // flood the shared log file.
            if (_logged < 40)
            {
                _logged++;
                PrintHookLogger.Info("SageReport hostdata id=" + id
                    + " opt=" + vlOptions.ToString(CultureInfo.InvariantCulture));
            }

            if (voOutput == null || _engine == null || _engine.SystemSettings == null)
            {
                return;
            }

            // Matching is by substring, ignoring case, so any id containing "Licen", "Compan" or
            // "Current" is served; every other id, including an empty one, returns with nothing
            // added.
            if (id.IndexOf("Licen", StringComparison.OrdinalIgnoreCase) < 0
                && id.IndexOf("Compan", StringComparison.OrdinalIgnoreCase) < 0
                && id.IndexOf("Current", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return;
            }

            try
            {
                var created = true;
                // The settings object goes in under the requested id; the empty fallback name can
                // never apply, because an empty id has already returned above.
                voOutput.add(_engine.SystemSettings, string.IsNullOrEmpty(id) ? "CurrentLicenseInfo" : id, true, ref created);
                if (_engine.SystemSettings.Company != null)
                {
                    // The ref flag is reset to true before every add, because each call can change
                    // it.
                    created = true;
                    voOutput.add(_engine.SystemSettings.Company, "Company", true, ref created);
                }

                if (_engine.SystemSettings.License != null)
                {
                    created = true;
                    voOutput.add(_engine.SystemSettings.License, "License", true, ref created);
                    // The licence is also registered as "CurrentLicenseInfo", replacing or joining
                    // the settings entry added under that id above.
                    created = true;
                    voOutput.add(_engine.SystemSettings.License, "CurrentLicenseInfo", true, ref created);
                }
            }
            catch (Exception ex)
            {
                PrintHookLogger.Info("SageReport hostdata erro: " + ex.Message);
            }
        }
    }
}
