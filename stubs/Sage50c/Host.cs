// Stand-in for the Sage 50c host (S50cBL22, S50cBO22, S50cSys22, S50cDL22, S50cDP22, S50cUtil22,
// VBA, VBRUN, stdole): the events it raises, the windows and collections it hands over, its
// settings and business objects. A host or test drives it through the public Raise*/set members.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace S50cBL22
{
    public delegate void ExtenderEventHandler(object Sender, ExtenderEventArgs e);
    public delegate void ExtenderDisposeHandler();

    public class ExtendedEventResult
    {
        public bool Success { get; set; } = true;
        public string ResultMessage { get; set; } = "";
        public S50cSys22.ExtendedPropertyList ResultData { get; set; }
    }

    public class ExtenderEventArgs
    {
        public object data { get; set; }
        public object ExtraData { get; set; }
        public ExtendedEventResult result { get; } = new ExtendedEventResult();
    }

    /// <summary>Events of an entity window (item, customer, sale transaction, system info).</summary>
    public class ExtenderEvents
    {
        public event ExtenderEventHandler OnInitialize, OnLoad, OnNew, OnSave, OnValidating, OnDelete, OnMenuItem;
        public event ExtenderDisposeHandler OnDispose;

        public ExtenderEventArgs RaiseOnInitialize(object data = null) => Raise(OnInitialize, data, null);
        public ExtenderEventArgs RaiseOnLoad(object data) => Raise(OnLoad, data, null);
        public ExtenderEventArgs RaiseOnNew(object data) => Raise(OnNew, data, null);
        public ExtenderEventArgs RaiseOnSave(object data) => Raise(OnSave, data, null);
        public ExtenderEventArgs RaiseOnValidating(object data) => Raise(OnValidating, data, null);
        public ExtenderEventArgs RaiseOnMenuItem(string menuId, object extraData = null) => Raise(OnMenuItem, menuId, extraData);

        internal ExtenderEventArgs Raise(ExtenderEventHandler handler, object data, object extraData)
        {
            var e = new ExtenderEventArgs { data = data, ExtraData = extraData };
            handler?.Invoke(this, e);
            return e;
        }
    }

    /// <summary>Events of the application as a whole, given to the add-in's system handler.</summary>
    public class ExtenderSystemEvents
    {
        public event ExtenderEventHandler OnInitialize, OnStartup, OnMenuItem;
        public event ExtenderDisposeHandler OnDispose;

        /// <summary>data: ExtendedPropertyList with ChildWindow, WorkspaceWindow, DialogWindow,
        /// UITransactionManager, UIMasterTableManager, UIMenuManager.</summary>
        public ExtenderEventArgs RaiseOnStartup(object data) => Raise(OnStartup, data);
        public ExtenderEventArgs RaiseOnMenuItem(string menuId) => Raise(OnMenuItem, menuId);

        ExtenderEventArgs Raise(ExtenderEventHandler handler, object data)
        {
            var e = new ExtenderEventArgs { data = data };
            handler?.Invoke(this, e);
            return e;
        }
    }

    public interface _ISageExtender
    {
        string Initialize(string applicationKey);
        void SetExtenderEventHandler(string entityId, ExtenderEvents e);
        object SetExtenderSystemEventHandler(ExtenderSystemEvents e);
    }

    public interface ISageExtender : _ISageExtender { }

    public enum ExtenderActionType { atFormAction, atExit }
    public enum ExtenderGroupType { gMenuGroup }
    public enum EditStateType { edsBrowse, edsNew }
    public enum QuickSearchViews { qsvItem }

    public class ExtenderMenuItem
    {
        public string Key { get; set; }
        public string Caption { get; set; }
        public ExtenderActionType ActionType { get; set; }
        public ExtenderGroupType GroupType { get; set; }
        public bool BeginGroup { get; set; }
        public ExtenderMenuItems ChildItems { get; } = new ExtenderMenuItems();
    }

    public class ExtenderMenuItems : List<ExtenderMenuItem>
    {
        public ExtenderMenuItem Add(string key, string caption)
        {
            var item = new ExtenderMenuItem { Key = key, Caption = caption };
            Add(item);
            return item;
        }
    }

    /// <summary>A page the host embeds in one of its windows.</summary>
    public interface _IChildPanel
    {
        int Handler { get; }
        stdole.StdPicture Picture { get; }
        string Title { get; }
        string Description { get; }
        void SetSize(float Width, float Height);
        void SetFocus();
        bool OnMenuItem(string MenuItemID);
        bool CheckIDValue(string value);
        void SetBackcolor(int value);
        bool BeforeOk();
        bool BeforeCancel();
    }

    public interface IChildPanel : _IChildPanel { }

    public interface IChildWindow
    {
        IChildWindow GetNewInstance();
        string Caption { get; set; }
        string IDFieldCaption { get; set; }
        bool SearchButtonVisible { get; set; }
        bool NavigationButtonsVisible { get; set; }
        bool IDFieldVisible { get; set; }
        VBRUN.FormBorderStyleConstants BorderStyle { get; set; }
        ExtenderMenuItems MenuItems { get; set; }
        EditStateType EditState { get; set; }
        void Init(IChildPanel panel);
        void SetClientArea(int width, int height);
        void CenterOnScreen();
        void Show();
    }

    /// <summary>The host's child window: a window with the caption, the panel inside it and the
    /// menu items as a tool strip whose items go to the panel's OnMenuItem.</summary>
    public class ChildWindow : IChildWindow
    {
        public IChildWindow GetNewInstance() => new ChildWindow();
        public string Caption { get; set; }
        public string IDFieldCaption { get; set; }
        public bool SearchButtonVisible { get; set; }
        public bool NavigationButtonsVisible { get; set; }
        public bool IDFieldVisible { get; set; }
        public VBRUN.FormBorderStyleConstants BorderStyle { get; set; }
        public ExtenderMenuItems MenuItems { get; set; }
        public EditStateType EditState { get; set; }
        public IChildPanel Panel { get; private set; }
        public void Init(IChildPanel panel) => Panel = panel;
        /// <summary>Twips, 15 to the pixel.</summary>
        public void SetClientArea(int width, int height) => clientArea = new System.Drawing.Size(width / 15, height / 15);
        public void CenterOnScreen() { }
        private System.Drawing.Size clientArea;

        public void Show()
        {
            var window = new Form { Text = Caption, StartPosition = FormStartPosition.CenterScreen };
            var strip = new ToolStrip();
            foreach (var item in MenuItems ?? new ExtenderMenuItems())
            {
                if (item.ChildItems.Count == 0)
                {
                    strip.Items.Add(item.Caption, null, Pressed(item));
                    continue;
                }
                var group = new ToolStripDropDownButton(item.Caption);
                foreach (var child in item.ChildItems) group.DropDownItems.Add(child.Caption, null, Pressed(child));
                strip.Items.Add(group);
            }
            var panel = (Form)Panel;
            panel.TopLevel = false;
            panel.FormBorderStyle = FormBorderStyle.None;
            panel.Dock = DockStyle.Fill;
            panel.Disposed += (s, e) => window.Close();
            window.Controls.Add(panel);
            window.Controls.Add(strip);
            window.ClientSize = new System.Drawing.Size(clientArea.Width, clientArea.Height + strip.Height);
            panel.Show();
            window.Show();
        }

        private EventHandler Pressed(ExtenderMenuItem item) => (s, e) => Panel.OnMenuItem(item.Key);
    }

    public interface IWorkspaceWindow { }
    public interface IDialogWindow { }
    public interface IUITransaction { }
    public interface IUIMenu { }
    public interface IUIMasterTable { void ShowItem(string itemId); }
    public class WorkspaceWindow : IWorkspaceWindow { }
    public class DialogWindow : IDialogWindow { }
    public class UITransaction : IUITransaction { }
    public class UIMenu : IUIMenu { }
    /// <summary>Keeps the items whose window it was asked to open.</summary>
    public class UIMasterTable : IUIMasterTable
    {
        public List<string> ShownItems { get; } = new List<string>();
        public void ShowItem(string itemId) => ShownItems.Add(itemId);
    }

    /// <summary>Quick search: the host would show a list; here the choice is the host's
    /// GlobalSettings.QuickSearchAnswer (null = cancelled).</summary>
    public class QuickSearch
    {
        public QuickSearch(QuickSearchViews view) { }
        public S50cUtil22.clsCollection Parameters { get; set; }
        public bool SelectValue(object parent) => S50cSys22.GlobalSettings.Current.QuickSearchAnswer != null;
        public string ValueSelectedString() => S50cSys22.GlobalSettings.Current.QuickSearchAnswer;
    }

    public delegate void TransactionDetailRemovedHandler(int lineItemId, int lineItemSubId);
    public delegate void TransactionAbortHandler(ref bool cancel);

    public class BSOItemTransactionDetail
    {
        public void Calculate(S50cBO22.ItemTransactionDetail detail, bool recalculate) { }
    }

    /// <summary>The host's transaction manager (document being edited in the POS).</summary>
    public class BSOItemTransaction
    {
        public S50cBO22.ItemTransaction Transaction { get; set; }
        public BSOItemTransactionDetail BSOItemTransactionDetail { get; } = new BSOItemTransactionDetail();
        public event TransactionDetailRemovedHandler TransactionDetailRemoved;
        public event TransactionAbortHandler TransactionAbort;

        public void AddDetail(S50cBO22.ItemTransactionDetail detail) => Transaction.Details.Add(detail);
    }

    public class BSOItemTransactionClass : BSOItemTransaction { }
}

namespace S50cBO22
{
    public class Item
    {
        public string ItemID { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }
    }

    public class ItemTransactionDetail
    {
        public string ItemID { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public short WarehouseID { get; set; }
        public int LineItemID { get; set; }
        public int LineItemSubID { get; set; }
        public double UnitPrice { get; set; }
    }

    public class ItemTransaction
    {
        public string TransDocument { get; set; }
        public short DefaultWarehouse { get; set; }
        public bool TransactionTaxIncluded { get; set; }
        public List<ItemTransactionDetail> Details { get; } = new List<ItemTransactionDetail>();
        public List<object> TenderLineItem { get; } = new List<object>();
    }

    public interface TransactionID { }
    public class TransactionIDClass : TransactionID { }

    /// <summary>A POS function (menu id the till can run).</summary>
    public class FuncPOSClass
    {
        public string POSFunctionID { get; set; }
        public string LocalizedFunction { get; set; }
        public string LanguageID { get; set; }
    }
}

namespace S50cSys22
{
    public enum ApplicationModuleType { amtBackOffice, amtPOSTouch, amtPOSKey }

    public class ExtendedPropertyList
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public object get_Value(string key) => values.TryGetValue(key, out var v) ? v : null;
        public void set_Value(string key, object value) => values[key] = value;
    }

    public class UserInfo { public int UserID { get; set; } = 1; }
    public class WorkstationInfo { public int WorkstationID { get; set; } = 1; public int StoreId { get; set; } = 1; }
    public class TillSession
    {
        public int SessionID { get; set; } = 1;
        /// <summary>POS functions registered for this session.</summary>
        public List<S50cBO22.FuncPOSClass> Functions { get; } = new List<S50cBO22.FuncPOSClass>();
    }
    public class ModuleInfo { public ApplicationModuleType ModuleType { get; set; } = ApplicationModuleType.amtBackOffice; }
    public class ApplicationInfo { public ModuleInfo Module { get; } = new ModuleInfo(); }
    public class StartUpInfo { public bool UseItemSearchAlterCurrency { get; set; } }
    public class AlternativeCurrency { public double SaleExchange { get; set; } = 1; }
    public class QuickSearchDefaults
    {
        public short WarehouseID { get; set; } = 1;
        public short PriceLineID { get; set; } = 1;
        public string LanguageID { get; set; } = "PTG";
        public bool DisplayDiscontinued { get; set; }
        public double EuroConversionRate { get; set; } = 1;
    }

    public class SystemSettings
    {
        public UserInfo User { get; } = new UserInfo();
        public WorkstationInfo WorkstationInfo { get; } = new WorkstationInfo();
        public TillSession TillSession { get; } = new TillSession();
        public ApplicationInfo Application { get; } = new ApplicationInfo();
        public StartUpInfo StartUpInfo { get; } = new StartUpInfo();
        public QuickSearchDefaults QuickSearchDefaults { get; } = new QuickSearchDefaults();
        public AlternativeCurrency AlternativeCurrency { get; } = new AlternativeCurrency();
        public string BaseCurrency { get; set; } = "EUR";
        public object Company { get; set; }
        public object License { get; set; }
    }

    /// <summary>The running host. Replace Current to start from a clean host.</summary>
    public class GlobalSettings
    {
        public static GlobalSettings Current { get; set; } = new GlobalSettings();
        public SystemSettings SystemSettings { get; } = new SystemSettings();
        public S50cData22.DataManager DataManager { get; } = new S50cData22.DataManager();
        public S50cDL22.DSOCache DSOCache { get; } = new S50cDL22.DSOCache();
        /// <summary>What the quick search window returns (null: the user cancels).</summary>
        public string QuickSearchAnswer { get; set; }

        public void MsgBoxFrontOffice(string prompt, VBA.VbMsgBoxStyle buttons, string title)
            => MessageBox.Show(prompt, title, MessageBoxButtons.OK, buttons == VBA.VbMsgBoxStyle.vbExclamation ? MessageBoxIcon.Warning : MessageBoxIcon.None);
    }
}

namespace S50cDL22
{
    public class DSOItem
    {
        S50cData22.SQLBuilder Key(string itemId)
        {
            var sql = new S50cData22.SQLBuilder { TableName = "Item" };
            sql.AddTextKey("ItemID", itemId);
            return sql;
        }

        public bool ItemExist(string itemId) => !S50cSys22.GlobalSettings.Current.DataManager.MainProvider.ExecuteSelect(Key(itemId)).EOF;

        public S50cBO22.Item GetItem(string itemId, string currency, ref bool exist)
        {
            var rs = S50cSys22.GlobalSettings.Current.DataManager.MainProvider.ExecuteSelect(Key(itemId));
            exist = !rs.EOF;
            if (!exist) return null;
            return new S50cBO22.Item { ItemID = rs.Fields["ItemID"].Value.ToString(), Description = rs.Fields["Description"].Value.ToString(), ShortDescription = rs.Fields["ShortDescription"].Value.ToString() };
        }
    }

    /// <summary>Document types: the stand-in keeps none, so the lookup changes nothing.</summary>
    public class DSODocument
    {
        public void GetDocumentEx(string documentId, ref string employee) { }
    }

    public class DSOCache
    {
        public DSOItem ItemProvider { get; } = new DSOItem();
        public DSODocument DocumentProvider { get; } = new DSODocument();
    }
}

namespace S50cDP22
{
    public interface _IListenerReportFactory2
    {
        void requestingHostData(string vsDataID, int vlOptions, S50cUtil22.clsCollection voOutput);
    }

    public interface IListenerReportFactory2 : _IListenerReportFactory2 { }
}

namespace S50cUtil22
{
    /// <summary>A keyed collection (keys ignore case).</summary>
    public class clsCollection
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int Count => items.Count;
        public object item(string key) => items.TryGetValue(key, out var v) ? v : null;
        public void add(object item, string key) => items[key] = item;

        /// <summary>created is true when the key was new; an existing key is replaced only with replace.</summary>
        public void add(object item, string key, bool replace, ref bool created)
        {
            created = !items.ContainsKey(key);
            if (created || replace) items[key] = item;
        }
    }
}

namespace VBA { public enum VbMsgBoxStyle { vbOKOnly = 0, vbExclamation = 48 } }
namespace VBRUN { public enum FormBorderStyleConstants { vbFixedDouble = 3 } }
namespace stdole { public class StdPicture { } }
