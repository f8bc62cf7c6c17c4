using SmartFramework.Sage50c.Interfaces;
using static SmartFramework.Sage50c.SmartApp;

namespace BravaVan.Core.Helpers
{
    public class ExtensibilityHelper
    {
        #region Properties
        private ISmartApp SmartApp { get; set; }
        #endregion

        #region Constructor

        public ExtensibilityHelper(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Populate the Service's Config xml file with the parameters that are needed on the service side.
        /// </summary>
        /// <param name="sageProduct">The Sage product which is running the Smart Application.</param>
        /// <param name="sageCompanyID">The current loaded company ID from Sage.</param>
        /// <param name="machineID">The current machine ID.</param>
        /// <param name="serviceName">Smart Application service implementation name.</param>
        public void UpdateServiceConfigFile(SageProduct sageProduct, string sageCompanyID, string machineID, string serviceName)
        {
            // The service reads its config values from a single argument string. Values are
            // inserted as given, so a comma inside the company ID would split its field.
            var argument = string.Format("-spSageVersion:{0},SageCompanyID:{1},MachineID:{2},CloseAppOnConfigRun:true", sageProduct, sageCompanyID, machineID);
            var info = new System.Diagnostics.ProcessStartInfo();
            // FileName is resolved as an executable path or name. Start throws when it cannot be
            // found.
            info.FileName = serviceName;
            info.Arguments = argument;
            info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            using (var process = new System.Diagnostics.Process())
            {
                process.StartInfo = info;
                // The process is started and not awaited; disposing releases only its handle.
                // The method returns before the config file has been written.
                process.Start();
            }
        }
        #endregion
    }
}
