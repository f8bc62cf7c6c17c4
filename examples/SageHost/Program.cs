using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using S50cBL22;
using S50cBO22;
using S50cSys22;

namespace SageHost
{
    /// <summary>
    /// Does what Sage 50c does with the add-in, and no more:
    ///   SageHost.exe                       start only
    ///   SageHost.exe menu BRAVAVAN         start, then the ribbon / POS menu id
    ///   SageHost.exe item menu itemActions start, then an entity event (initialize, load ID, new, menu ID)
    /// The database is the SQLite file named by SAGE50C_DB.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            var extender = new BravaVan.Sage50c.Extender();

            var system = new ExtenderSystemEvents();
            // The handler may be null; the host goes on either way.
            var handler = extender.SetExtenderSystemEventHandler(system);
            Console.WriteLine("Sistema: " + (handler == null ? "sem handler" : handler.GetType().FullName));

            var entities = new Dictionary<string, ExtenderEvents>();
            // Handlers are attached for these four entity ids only. Any other first argument,
            // except menu, falls through to starting only.
            foreach (var entity in new[] { "item", "saletransaction", "customer", "systeminfo" })
            {
                entities[entity] = new ExtenderEvents();
                extender.SetExtenderEventHandler(entity, entities[entity]);
            }
            Console.WriteLine("Licença: " + (extender.ValidConfig ? "válida, eventos ligados" : "recusada, eventos não ligados"));

            var windows = new ExtendedPropertyList();
            windows.set_Value("ChildWindow", new ChildWindow());
            windows.set_Value("WorkspaceWindow", new WorkspaceWindow());
            windows.set_Value("DialogWindow", new DialogWindow());
            windows.set_Value("UITransactionManager", new UITransaction());
            windows.set_Value("UIMasterTableManager", new UIMasterTable());
            windows.set_Value("UIMenuManager", new UIMenu());
            // The menu is read from the startup result, so startup must run first. A missing
            // ExtenderMenuItems entry prints no menu.
            var startup = system.RaiseOnStartup(windows);

            var menu = startup.result.ResultData?.get_Value("ExtenderMenuItems") as ExtenderMenuItems;
            foreach (var item in menu ?? new ExtenderMenuItems())
                Console.WriteLine("Menu: " + item.Key + " " + item.Caption + " [" + string.Join(", ", item.ChildItems.Select(c => c.Key)) + "]");
            foreach (var function in GlobalSettings.Current.SystemSettings.TillSession.Functions)
                Console.WriteLine("Função POS: " + function.POSFunctionID);

            if (args.Length >= 2 && args[0].Equals("menu", StringComparison.OrdinalIgnoreCase))
                system.RaiseOnMenuItem(args[1]);
            else if (args.Length >= 2 && entities.TryGetValue(args[0].ToLowerInvariant(), out var events))
            {
                // The third argument is the item id for load and the menu id for menu; without it,
                // null is passed.
                var arg = args.Length > 2 ? args[2] : null;
                switch (args[1].ToLowerInvariant())
                {
                    case "initialize": events.RaiseOnInitialize(); break;
                    case "load": events.RaiseOnLoad(new Item { ItemID = arg }); break;
                    case "new": events.RaiseOnNew(null); break;
                    case "menu": events.RaiseOnMenuItem(arg); break;
                    // Exit code 2 is returned before any message loop starts.
                    default: Console.Error.WriteLine("Evento desconhecido: " + args[1]); return 2;
                }
            }

            // The host's message loop runs until the add-in's windows are closed.
            var timer = new Timer { Interval = 200 };
            // Application.Run with no form would never return on its own. If nothing opened a
            // window, the first tick after 200 ms ends the loop.
            timer.Tick += (s, e) => { if (Application.OpenForms.Count == 0) Application.ExitThread(); };
            timer.Start();
            Application.Run();
            return 0;
        }
    }
}
