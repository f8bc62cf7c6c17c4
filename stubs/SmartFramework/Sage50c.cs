// Stand-in for the maker's SmartFramework (not obtainable): its Sage 50c layer, over the Sage
// stand-in's objects (S50cSys22.GlobalSettings.Current is the running host).
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dapper;
using S50cBO22;
using S50cSys22;
using SmartFramework.Sage50c.Interfaces;

namespace SmartFramework.Sage50c.Controllers
{
    /// <summary>The host's engine: settings, data and caches of the running Sage.</summary>
    public class Engine
    {
        public S50cData22.DataManager DataManager => GlobalSettings.Current.DataManager;
        public SystemSettings SystemSettings => GlobalSettings.Current.SystemSettings;
        public S50cDL22.DSOCache DSOCache => GlobalSettings.Current.DSOCache;
        public GlobalSettings CoreGlobalSettings => GlobalSettings.Current;
        public S50cBL22.QuickSearch CreateQuickSearch(S50cBL22.QuickSearchViews view) => new S50cBL22.QuickSearch(view);
    }

    /// <summary>POS functions of the till session.</summary>
    public class FuncPOS
    {
        readonly ISmartApp app;
        public FuncPOS(ISmartApp app) { this.app = app; }

        public void AddToSession(FuncPOSClass function)
        {
            var list = app.Engine.SystemSettings.TillSession.Functions;
            list.RemoveAll(f => string.Equals(f.POSFunctionID, function.POSFunctionID, StringComparison.OrdinalIgnoreCase));
            list.Add(function);
        }

        /// <summary>True when the id is a function registered in this session.</summary>
        public bool OnFuncPOS(string functionId)
            => app.Engine.SystemSettings.TillSession.Functions.Exists(f => string.Equals(f.POSFunctionID, functionId, StringComparison.OrdinalIgnoreCase));
    }
}

namespace SmartFramework.Sage50c.Extensions
{
    public static class ObjectExtensions
    {
        static PropertyInfo Find(object obj, string name)
            => obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        public static void SetPropertyIgnoreCase(this object obj, string name, object value) => Find(obj, name).SetValue(obj, value);
        public static object GetPropertyIgnoreCase<T>(this T obj, string name) => Find(obj, name).GetValue(obj);
    }
}

namespace SmartFramework.Sage50c.Utilities
{
    /// <summary>Plain SQL on the host's database.</summary>
    public class SQLUtility
    {
        readonly ISmartApp app;
        public SQLUtility(ISmartApp app) { this.app = app; }

        /// <summary>Runs createSql when the table cannot be read.</summary>
        public void CreateTable(string tableName, string createSql)
        {
            try { GetDataTable("SELECT COUNT(*) FROM " + tableName + " WHERE 1 = 0"); }
            catch (DbException) { ExecuteCommand(createSql); }
        }

        public int ExecuteCommand(string sql)
        {
            using (var connection = app.DTO.OpenConnection())
                return connection.Execute(sql);
        }

        public DataTable GetDataTable(string sql, int timeout = 30)
        {
            using (var connection = app.DTO.OpenConnection())
            using (var reader = connection.ExecuteReader(sql, commandTimeout: timeout))
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>SqlClient's form of a host connection string (OLE DB keys such as Provider are left out).</summary>
        public static SqlConnectionStringBuilder GetPropertiesFromConnectionString(string connectionString)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            var result = new SqlConnectionStringBuilder();
            foreach (string key in source.Keys)
                if (!string.Equals(key, "Provider", StringComparison.OrdinalIgnoreCase))
                    result[key] = source[key];
            return result;
        }
    }

    public static class TenderLineItemsUtility
    {
        /// <summary>The transaction without its tender (payment) lines.</summary>
        public static ItemTransaction Clean(ItemTransaction transaction)
        {
            transaction.TenderLineItem.Clear();
            return transaction;
        }
    }
}

namespace SmartFramework.Sage50c.EF
{
    /// <summary>A row of UX_SD_SyncLogs.</summary>
    public class UX_SD_SyncLogs
    {
        public string Entity { get; set; }
        public string EntityID { get; set; }
        public string Key1 { get; set; }
        public string Key2 { get; set; }
        public string Value { get; set; }
        public int UserAlt { get; set; }
        public int WorkstationID { get; set; }
        public int SessionID { get; set; }
        /// <summary>Set by AddSyncLogV2; read back by the logs window.</summary>
        public DateTime DtAlt { get; set; }
    }
}

namespace SmartFramework.Sage50c.Helpers
{
    public class FrameworkHelper
    {
        readonly ISmartApp app;
        public FrameworkHelper(ISmartApp app) { this.app = app; }

        /// <summary>Writes the log row, stamped with the current time.</summary>
        public void AddSyncLogV2(EF.UX_SD_SyncLogs log)
        {
            log.DtAlt = DateTime.Now;
            using (var connection = app.DTO.OpenConnection())
                connection.Execute("INSERT INTO UX_SD_SyncLogs (Entity, EntityID, Key1, Key2, Value, DtAlt, UserAlt, WorkstationID, SessionID) " +
                    "VALUES (@Entity, @EntityID, @Key1, @Key2, @Value, @DtAlt, @UserAlt, @WorkstationID, @SessionID)",
                    new { log.Entity, log.EntityID, log.Key1, log.Key2, log.Value, DtAlt = log.DtAlt.ToString("yyyy-MM-dd HH:mm:ss"), log.UserAlt, log.WorkstationID, log.SessionID });
        }
    }
}

namespace SmartFramework.Sage50c.Apps.SmartTOOLS
{
    public class Utilities
    {
        readonly ISmartApp app;
        public Utilities(ISmartApp app) { this.app = app; }

        /// <summary>The document line for an item brought in by a tag code, its unit price discounted by the code's
        /// markdown rule (tag row: discount type 1 %, 2 amount, 3 unit price; value; price line); errorMessage when
        /// the item is unknown. The rule's tables are SQL Server's (LabelStore creates them there).</summary>
        public Core.Models.TagResponse GetAssociateTag(string tag, string itemId, out string errorMessage, double lineNumber,
            short warehouseId, bool taxIncluded, double quantity)
        {
            bool exists = false;
            var item = app.Engine.DSOCache.ItemProvider.GetItem(itemId, app.Engine.SystemSettings.BaseCurrency, ref exists);
            if (!exists)
            {
                errorMessage = "O artigo " + itemId + " não existe.";
                return new Core.Models.TagResponse();
            }
            errorMessage = null;
            double price;
            using (var connection = app.DTO.OpenConnection())
            {
                var rule = connection.QueryFirst("SELECT idType, value, idPriceLine FROM UX_SD_Tools_Header_Tag WHERE tag = @tag ORDER BY id", new { tag });
                price = connection.ExecuteScalar<double>("SELECT " + (taxIncluded ? "TaxIncludedPrice" : "UnitPrice") + " FROM ItemSellingPrices WHERE ItemID = @itemId AND PriceLineID = @line",
                    new { itemId, line = (int)Convert.ToInt32(rule.idPriceLine) });
                double value = (double)Convert.ToDouble(rule.value);
                switch ((int)Convert.ToInt32(rule.idType)) { case 2: price -= value; break; case 3: price = value; break; default: price *= 1 - value / 100; break; }
            }
            return new Core.Models.TagResponse
            {
                Success = true,
                TagItemDetail = new ItemTransactionDetail { ItemID = item.ItemID, Description = item.Description, Quantity = quantity, WarehouseID = warehouseId, LineItemID = (int)lineNumber, LineItemSubID = 1, UnitPrice = Math.Round(price, 2) }
            };
        }
    }
}

namespace SmartFramework.Sage50c.Views.UserControls.PathFolder
{
    /// <summary>A folder path box with a button that opens the folder picker.</summary>
    public class PathFolderUserControl : UserControl
    {
        readonly TextBox box = new TextBox { Dock = DockStyle.Fill };
        readonly Button pick = new Button { Text = "...", Dock = DockStyle.Right, Width = 24 };

        public PathFolderUserControl()
        {
            Controls.Add(box);
            Controls.Add(pick);
            pick.Click += (s, e) =>
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = box.Text })
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        box.Text = dialog.SelectedPath;
                        if (AutoHideAfterSelect) Visible = false;
                    }
            };
        }

        public bool AutoHideAfterSelect { get; set; }
        public string PathSelected { get => box.Text; set => box.Text = value; }
        public Color TextBoxBackColor { get => box.BackColor; set => box.BackColor = value; }
        public Font TextBoxFont { get => box.Font; set => box.Font = value; }
    }
}
