// Stand-in for the maker's SmartFramework (not obtainable): the application object BravaVan's parts share.
using System;
using System.Collections.Generic;
using SmartFramework.Core;
using SmartFramework.Core.Interfaces;
using SmartFramework.Sage50c.Controllers;

namespace SmartFramework.Sage50c.Interfaces
{
    public interface ISmartApp
    {
        string _appName { get; set; }
        bool displayErrors { get; set; }
        List<string> DirectoriesAssemblyResolve { get; }
        bool IsInitialized { get; }
        bool IsValidLicense { get; }
        Engine Engine { get; }
        IDTO DTO { get; }
        Logger Logger { get; }
        LogController LogController { get; }
        void Init(string certificationCode, string appName, string version, bool useSage, bool useDatabase, bool useService,
            bool showUI, bool checkUpdates, bool autoUpdate, object settings, bool startService = false);
    }
}

namespace SmartFramework.Sage50c
{
    public class SmartApp : Interfaces.ISmartApp
    {
        /// <summary>The Sage product that runs the application (the service's config argument names it).</summary>
        public enum SageProduct { Sage50c }

        public SmartApp() { LogController = new LogController(Logger); }

        public string _appName { get; set; }
        /// <summary>SQL Server's connection string; the stand-in host has none.</summary>
        public string _connectionString { get; set; }
        public bool displayErrors { get; set; } = true;
        public List<string> DirectoriesAssemblyResolve { get; } = new List<string>();
        public bool IsInitialized { get; private set; }
        /// <summary>The stand-in never grants a licence.</summary>
        public bool IsValidLicense => false;
        public Engine Engine { get; private set; }
        public IDTO DTO { get; private set; }
        public Logger Logger { get; } = new Logger();
        public LogController LogController { get; }

        /// <summary>Attaches to the running host (S50cSys22.GlobalSettings.Current).</summary>
        public void Init(string certificationCode, string appName, string version, bool useSage, bool useDatabase, bool useService,
            bool showUI, bool checkUpdates, bool autoUpdate, object settings, bool startService = false)
        {
            _appName = appName;
            Engine = new Engine();
            DTO = new DTO(Engine);
            IsInitialized = true;
        }
    }
}
