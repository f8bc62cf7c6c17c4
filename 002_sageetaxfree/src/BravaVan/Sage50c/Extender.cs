/*
 * Plugs a COM extender into Sage 50c: it points assembly loading at configured folders, checks
 * that the loaded SmartFramework.Core is new enough, and hands entity and system event sinks to
 * per-entity handler objects. The constructor runs first, and its compatibility result is kept in
 * _frameworkError and ValidConfig. SetExtenderSystemEventHandler then initializes SmartApp and
 * decides from the license whether the extender stays active. SetExtenderEventHandler creates at
 * most one handler of each kind and only does so while ValidConfig is true.
 */
using S50cBL22;
using SmartFramework.Core.Interfaces;
using SmartFramework.Sage50c;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core;
using BravaVan.Sage50c.Handlers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using _ISageExtender = S50cBL22._ISageExtender;
using ISmartApp = SmartFramework.Sage50c.Interfaces.ISmartApp;
using Sage50c.ItemHandler;
using SmartPay.Sage50c.Handlers;

namespace BravaVan.Sage50c
{
    /// <summary>
    /// COM ProgID under which the host creates this class by name.
    /// </summary>
    [ProgId("JaldaZo.BravaVan.Sage50c")]
    public class Extender : ISageExtender, _ISageExtender, IDisposable
    {
        public ISmartApp SmartApp = new SmartApp();
        internal static ISmartApp ActiveApp;

        /// <summary>
        /// Returns true only when there is an active app whose Engine and DataManager are both
        /// non-null; otherwise engine is null or unusable and the result is false.
        /// </summary>
        internal static bool TryGetEngine(string origem, out SmartFramework.Sage50c.Controllers.Engine engine)
        {
            engine = ActiveApp == null ? null : ActiveApp.Engine;
            return engine != null && engine.DataManager != null;
        }
        public bool ValidConfig = true;

        /// <summary>
        /// Runs as a property initializer before the constructor body, so the directory templates
        /// below can already use it; a base directory of C:\Program Files\X\ gives C:\.
        /// </summary>
        string BaseDirectoryRoot { get; set; } = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        List<string> ListOfDirectories = new List<string>();

        private readonly string _frameworkError = null;
        private static bool _frameworkWarningShown = false;

        private CustomerHandler customerHandler;
        private ItemHandler itemHandler;
        private TransactionHandler transactionHandler;

        private SystemHandler _systemHandler;
        private SystemInfoHandler systemInfoHandler;

        public Extender()
        {
            // Each resolve folder may hold the #BaseDirectoryRoot# token, so with root C:\ the
            // entry #BaseDirectoryRoot#Libs becomes C:\Libs; the handler is attached only after
            // this list is filled.
            SmartApp.DirectoriesAssemblyResolve.ForEach(directory => ListOfDirectories.Add(directory.Replace("#BaseDirectoryRoot#", BaseDirectoryRoot)));
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            _frameworkError = CheckFrameworkCompatibility();
            ValidConfig = _frameworkError == null;
        }

        /// <summary>
        /// Returns null when the loaded core has the DtoExtensions type or when the check itself
        /// throws, and returns the warning text otherwise.
        /// </summary>
        private static string CheckFrameworkCompatibility()
        {
            try
            {
                var loaded = typeof(SmartFramework.Core.Interfaces.IDTO).Assembly;
                if (loaded.GetType("SmartFramework.Core.Extensions.DtoExtensions", false) != null)
                    return null;

                var msg = "O SmartFramework.Core carregado no Sage (" + loaded.Location + ") é anterior a 2026-10-06 " +
                    "e não é compatível com o BravaVan. Atualize os outros add-ons JaldaZo instalados (ex.: " +
                    "SmartPay) para a versão mais recente e reinicie o Sage. O BravaVan fica desativado até lá.";
                // The static flag limits the warning box to once per process, even when several
                // Extender instances are built.
                if (!_frameworkWarningShown)
                {
                    _frameworkWarningShown = true;
                    MessageBox.Show(msg, MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return msg;
            }
            catch
            {
                return null; // não consegui validar — mantém o comportamento antigo
            }
        }
        public string Initialize(string applicationKey)
        {
            return string.Empty;
        }

        public void SetExtenderEventHandler(string entityId, ExtenderEvents e)
        {
            // When the framework is incompatible or the license is invalid, no entity events are
            // hooked at all.
            if (!ValidConfig) return;

            // Entity IDs are matched case-insensitively, and unknown IDs are ignored without
            // error.
            switch (entityId.ToLower())
            {

                case "customer":
                    // The handler is created lazily and reused, so a repeated registration for the
                    // same entity rebinds the existing instance.
                    if (customerHandler == null)
                        customerHandler = new CustomerHandler(this.SmartApp);
                    customerHandler.SetEventHandler(e);
                    break;
                case "item":
                    if (itemHandler == null)
                        itemHandler = new ItemHandler(SmartApp);
                    itemHandler.SetEventHandler(e);
                    break;
                case "saletransaction":
                    if (transactionHandler == null)
                        transactionHandler = new TransactionHandler(SmartApp);
                    transactionHandler.SetHeaderEventsHandler(e);
                    break;
                case "systeminfo":
                    if (systemInfoHandler == null)
                        systemInfoHandler = new SystemInfoHandler(SmartApp);
                    systemInfoHandler.SetEventHandler(e);
                    break;
            }

        }

        public object SetExtenderSystemEventHandler(ExtenderSystemEvents e)
        {
            try
            {
                // Repeat calls return the cached handler without initializing SmartApp again.
                if (_systemHandler != null)
                    return _systemHandler;

                string appName = "BravaVan";

                appName = "BravaVanSage";
                SmartApp.displayErrors = false;
              
                string certificationCode = "";

                SmartApp.Init(certificationCode,
                    appName,
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
                    true, true, false, true, false, false, null, false);

                // Init receives "BravaVanSage", and the name is set back to "BravaVan"
                // afterwards.
                SmartApp._appName = "BravaVan";

                // If initialization fails, control falls through to the final return null and no
                // system handler is registered.
                if (SmartApp.IsInitialized)
                {
                    var app = new App(SmartApp, appName);
                    app.Initialize(true);
                    // The framework check is reported through the logger only here, because
                    // SmartApp has no logger before Init.
                    if (_frameworkError != null)
                    {
                        try { SmartApp.Logger.Error(_frameworkError); } catch { }
                        ValidConfig = false;
                        return null;
                    }

                    // From here on, ValidConfig reflects the license, so entity registrations made
                    // afterwards follow that result.
                    ValidConfig = SmartApp.IsValidLicense;

                    _systemHandler = new SystemHandler(SmartApp);
                    _systemHandler.SetEventHandler(e);
                    return _systemHandler;
                }
            }
            catch (Exception ex)
            {
                // The error is logged, shown in the front office with message, source, stack trace
                // and inner message, and then rethrown to the host.
                var innerMsg = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                SmartApp.LogController.RegisterError(ex);
                SmartApp.Engine?.CoreGlobalSettings.MsgBoxFrontOffice(
                    "Message: " + ex.Message + ". Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + ". InnerException: " + innerMsg,
                    VBA.VbMsgBoxStyle.vbExclamation,
                    MsgTitle);

                throw;
            }
            return null;
        }

        /// <summary>
        /// Releases the customer and item handlers when they were created.
        /// </summary>
        public void Dispose()
        {
            if (customerHandler != null)
                customerHandler.Dispose();

            if (itemHandler != null)
                itemHandler.Dispose();
        }

        public static string MsgTitle = "BravaVan";

        /// <summary>
        /// Loads the XML file, or starts a new configuration document when loading fails, and then
        /// saves it back to the same path.
        /// </summary>
        private static void UpdateConfigFile(string caminhoArquivoXML, string SageProduct, string SageCompanyID)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(caminhoArquivoXML);
            }
            catch
            {
                doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("configuration"));
            }

            var appSettings = doc.Root.Element("appSettings");
            // Settings are written only when appSettings is absent, so an existing section is left
            // as it is, keys included.
            if (appSettings == null)
            {
                appSettings = new XElement("appSettings",
                    new XElement("add", new XAttribute("key", "SageProduct"), new XAttribute("value", SageProduct)),
                    new XElement("add", new XAttribute("key", "SageCompanyID"), new XAttribute("value", SageCompanyID))
                );
                doc.Root.Add(appSettings);
            }

            doc.Save(caminhoArquivoXML);
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var assemblyName = new AssemblyName(args.Name).Name;
                foreach (var directoryPath in ListOfDirectories)
                {
                    var assemblyPath = Path.Combine(directoryPath, $"{assemblyName}.dll");
                    if (File.Exists(assemblyPath))
                    {
                        return Assembly.LoadFrom(assemblyPath);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Any exception or a miss returns null, so the runtime goes on with its normal
            // resolution failure.
            return null;
        }
    }
}
