/*
 * Hooks the add-in into the host's system events. On startup it copies the host's window and UI
 * manager objects into static properties. It then registers the label POS functions with a FuncPOS
 * session and returns a "BravaVan" menu group that holds only some of those functions. Menu clicks
 * open the print dialog or the actions form and are also passed on to FuncPOS. SetEventHandler
 * must be called with the host's event source first, because the handlers are attached only there,
 * and each startup event overwrites the shared static properties.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using S50cBL22;
using S50cBO22;
using S50cData22;
using S50cDL22;
using S50cDP22;
using S50cSys22;
using S50cUtil22;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Utilities;
using SmartFramework.Core;
using BravaVan.Sage50c.Forms;
using BravaVan.Sage50c.Forms.Comm;
using System.Timers;
using WindowsInput;
using IWorkspaceWindow = S50cBL22.IWorkspaceWindow;

namespace SmartPay.Sage50c.Handlers
{
    public class SystemHandler : IDisposable
    {
        /// <summary>
        /// The interval is in milliseconds, so once started the timer ticks once a minute.
        /// </summary>
        static System.Timers.Timer _mbInactiveReferencesTimer = new System.Timers.Timer(60000);

        /// <summary>
        /// The timer is static, so every SystemHandler instance and any other caller share the same
        /// timer instance.
        /// </summary>
        public static System.Timers.Timer MBInactiveReferencesTimer
        {
            get { return _mbInactiveReferencesTimer; }
            set { _mbInactiveReferencesTimer = value; }
        }
        
        // references windows
        public static IChildWindow GeneralChildWindow { get; private set; } = null;
        public static IChildWindow GeneralChildWindow2 = null;
        /// <summary>
        /// This property and the ones beside it are null until SystemEvents_OnStartup copies them
        /// from the host's data. Only that handler can set them, through the private setters, so
        /// readers must expect null before startup.
        /// </summary>
        public static IWorkspaceWindow GeneralWorkspaceWindow { get; private set; } = null;
        public static IDialogWindow GeneralDialogWindow { get; private set; } = null;

        public static IUITransaction GeneralUITransaction { get; private set; } = null;
        public static IUIMasterTable GeneralUIMasterTable { get; private set; } = null;
        public static IUIMenu GeneralUIMenu { get; private set; } = null;

        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        private ExtenderSystemEvents myEvents;


        #region Constants
        // BRAVAVAN
        const string POSFunctionID_BRAVAVAN = "BRAVAVAN";
        /// <summary>
        /// Each function has an id, a localized name, long and short descriptions and a language
        /// id. The host passes the ids back as menu ids, so they must match the case labels in
        /// SystemEvents_OnMenuItem and the ids in TransactionHandler.
        /// </summary>
        const string LocalizedFunction_BRAVAVAN = "BRAVAVAN";
        const string LongDescription_BRAVAVAN = "Actualizar etiquetas";
        const string ShortDescription_BRAVAVAN = "Actualizar etiquetas";
        const string LanguageID_BRAVAVAN = "PTG";

        // BRAVAVAN.FULL
        const string POSFunctionID_BRAVAVANFULL = "BRAVAVAN.FULL";
        const string LocalizedFunction_BRAVAVANFULL = "BRAVAVAN.FULL";
        const string LongDescription_BRAVAVANFULL = "Actualizar todas as etiquetas";
        const string ShortDescription_BRAVAVANFULL = "Actualizar todas as etiquetas";
        const string LanguageID_BRAVAVANFULL = "PTG";

        // UPDATELABEL
        const string POSFunctionID_UPDATELABEL = "UPDATELABEL";
        const string LocalizedFunction_UPDATELABEL = "UPDATELABEL";
        const string LongDescription_UPDATELABEL = "Actualizar etiquetas";
        const string ShortDescription_UPDATELABEL = "Actualizar etiquetas";
        const string LanguageID_UPDATELABEL = "PTG";

        // ACTIONSLABEL
        const string POSFunctionID_ACTIONSLABEL = "ACTIONSLABEL";
        const string LocalizedFunction_ACTIONSLABEL = "ACTIONSLABEL";
        const string LongDescription_ACTIONSLABEL = "Ações com etiquetas";
        const string ShortDescription_ACTIONSLABEL = "Smart-Label";
        const string LanguageID_ACTIONSLABEL = "PTG";

        const string POSFunctionID_ASSIGN = "ASSIGNLABEL";
        const string LocalizedFunction_ASSIGN = "ASSIGNLABEL";
        const string LongDescription_ASSIGN = "Atribuir etiquetas";
        const string ShortDescription_ASSIGN = "Atribuir etiquetas";
        const string LanguageID_ASSIGN = "PTG";

        const string POSFunctionID_UNASSIGN = "UNASSIGNLABEL";
        const string LocalizedFunction_UNASSIGN = "UNASSIGNLABEL";
        const string LongDescription_UNASSIGN = "Desatribuir etiquetas";
        const string ShortDescription_UNASSIGN = "Desatribuir etiquetas";
        const string LanguageID_UNASSIGN = "PTG";

        const string POSFunctionID_BLINK = "BLINKLABEL";
        const string LocalizedFunction_BLINK = "BLINKLABEL";
        const string LongDescription_BLINK = "Sinalizar etiqueta";
        const string ShortDescription_BLINK = "Sinalizar etiqueta";
        const string LanguageID_BLINK = "PTG";

        /// <summary>
        /// Unlike the other functions, this one has a localized name that differs from its id. The
        /// menu handlers match on the id and also accept two other spellings.
        /// </summary>
        const string POSFunctionID_PRINT = "BRAVAVAN.PRINT";
        const string LocalizedFunction_PRINT = "Impressão";
        const string LongDescription_PRINT = "Impressão de etiquetas";
        const string ShortDescription_PRINT = "Impressão";
        const string LanguageID_PRINT = "PTG";
        #endregion

        /// <summary>
        /// This only stores the app; no event is handled until SetEventHandler has run.
        /// </summary>
        public SystemHandler(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// Attaches the four handlers to the host's event source. Each call subscribes again, so a
        /// second call with the same source would run every handler twice per event.
        /// </summary>
        public void SetEventHandler(ExtenderSystemEvents e)
        {
            myEvents = e;
            myEvents.OnInitialize += SystemEvents_OnInitialize;
            myEvents.OnStartup += SystemEvents_OnStartup;
            myEvents.OnMenuItem += SystemEvents_OnMenuItem;
            myEvents.OnDispose += MyEvents_OnDispose;
        }

        /// <summary>
        /// Keeps the host's windows, registers the POS functions and returns the ribbon menu.
        /// </summary>
        private void SystemEvents_OnStartup(object Sender, ExtenderEventArgs e)
        {
            // The startup data is a property list keyed by name. A key holding an object of
            // another type makes its cast throw InvalidCastException.
            var data = (ExtendedPropertyList)e.data;
            GeneralChildWindow = (IChildWindow)data.get_Value("ChildWindow");
            GeneralWorkspaceWindow = (IWorkspaceWindow)data.get_Value("WorkspaceWindow");
            GeneralDialogWindow = (IDialogWindow)data.get_Value("DialogWindow");
            GeneralUITransaction = (IUITransaction)data.get_Value("UITransactionManager");
            GeneralUIMasterTable = (IUIMasterTable)data.get_Value("UIMasterTableManager");
            GeneralUIMenu = (IUIMenu)data.get_Value("UIMenuManager");

            // Columns 0 to 3 are the id, the localized name, the short description and the
            // language. Column 2 is read only as the ribbon caption.
            string[,] functions =
            {
                { POSFunctionID_BRAVAVAN, LocalizedFunction_BRAVAVAN, ShortDescription_BRAVAVAN, LanguageID_BRAVAVAN },
                { POSFunctionID_BRAVAVANFULL, LocalizedFunction_BRAVAVANFULL, ShortDescription_BRAVAVANFULL, LanguageID_BRAVAVANFULL },
                { POSFunctionID_UPDATELABEL, LocalizedFunction_UPDATELABEL, ShortDescription_UPDATELABEL, LanguageID_UPDATELABEL },
                { POSFunctionID_ACTIONSLABEL, LocalizedFunction_ACTIONSLABEL, ShortDescription_ACTIONSLABEL, LanguageID_ACTIONSLABEL },
                { POSFunctionID_ASSIGN, LocalizedFunction_ASSIGN, ShortDescription_ASSIGN, LanguageID_ASSIGN },
                { POSFunctionID_UNASSIGN, LocalizedFunction_UNASSIGN, ShortDescription_UNASSIGN, LanguageID_UNASSIGN },
                { POSFunctionID_BLINK, LocalizedFunction_BLINK, ShortDescription_BLINK, LanguageID_BLINK },
                { POSFunctionID_PRINT, LocalizedFunction_PRINT, ShortDescription_PRINT, LanguageID_PRINT }
            };
            // The POS session gets every function; the ribbon only the ids SystemEvents_OnMenuItem opens.
            string[] ribbon = { POSFunctionID_BRAVAVAN, POSFunctionID_UPDATELABEL, POSFunctionID_PRINT };
            var funcPOS = new FuncPOS(SmartApp);
            var menuItems = new ExtenderMenuItems();
            var group = menuItems.Add("BRAVAVAN.MENU", "BravaVan");
            group.GroupType = ExtenderGroupType.gMenuGroup;
            // Example: row 1 (BRAVAVAN.FULL) goes into the session but not into the group, because
            // Array.IndexOf returns -1 for it. Only rows 0, 2 and 7 also get ribbon entries.
            for (int i = 0; i < functions.GetLength(0); i++)
            {
                funcPOS.AddToSession(new FuncPOSClass { POSFunctionID = functions[i, 0], LocalizedFunction = functions[i, 1], LanguageID = functions[i, 3] });
                if (Array.IndexOf(ribbon, functions[i, 0]) >= 0)
                    group.ChildItems.Add(functions[i, 0], functions[i, 2]);
            }

            // The menu travels back to the host as the event's ResultData, under the key
            // "ExtenderMenuItems".
            var result = new ExtendedPropertyList();
            result.set_Value("ExtenderMenuItems", menuItems);
            e.result.ResultData = result;
        }

        private void MyEvents_OnDispose()
        {
        }

        private void SystemEvents_OnMenuItem(object Sender, ExtenderEventArgs e)
        {
            // The id is uppercased so matching ignores case. The print ids return before the
            // FuncPOS call at the end. BRAVAVAN and UPDATELABEL open FormActions non-modally and
            // then still reach FuncPOS, as every other id does.
            switch (e.data.ToString().ToUpper())
            {
                case POSFunctionID_PRINT:
                case "BRAVAVAN.IMPRESSAO":
                case "IMPRESSAO":
                    LabelsForm.ShowPrintDialog(SmartApp);
                    return;

                case POSFunctionID_BRAVAVAN:
                case POSFunctionID_UPDATELABEL:
                    FormActions formActions = new FormActions(null, SmartApp);
                    formActions.Show();
                    break;
            }
            new FuncPOS(SmartApp).OnFuncPOS(e.data.ToString().ToUpper());
        }

        private void SystemEvents_OnInitialize(object Sender, ExtenderEventArgs e)
        {
        }

        public void Dispose()
        {
        }
    }
}
