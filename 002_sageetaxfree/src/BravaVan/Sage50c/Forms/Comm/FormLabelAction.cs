using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Helpers;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Providers;
using BravaVan.Sage50c.SQL;

namespace BravaVan.Sage50c.Forms.Comm
{
    /// <summary>
    /// Shared body of the assign, unassign and blink windows: a label code (and, for assign, the
    /// item), the workstation's store from the BravaVan settings, one supplier call, its answer in
    /// a message box and a sync log.
    /// </summary>
    public abstract class FormLabelAction : Form
    {
        public ISmartApp SmartApp { get; set; }
        private readonly string ItemID;
        private readonly string LogKey;

        private Label label1;
        private Label label2;
        protected TextBox txtLabel;
        protected TextBox txtItem;
        protected Button btOK;
        private Button btCancel;

        /// <summary>
        /// caption becomes the window title, action the OK button text, and logKey the log's Key1.
        /// </summary>
        protected FormLabelAction(ISmartApp smartApp, string itemID, string caption, string action, string logKey, bool withItem)
        {
            SmartApp = smartApp;
            // A null item becomes empty, so the EntityID fallback in btOK_Click can compare it
            // with "".
            ItemID = itemID ?? string.Empty;
            LogKey = logKey;
            InitializeComponent();
            Text = caption;
            btOK.Text = action;
            txtItem.Text = ItemID;
            // Only assign needs the item; the other windows keep the label row alone.
            label2.Visible = txtItem.Visible = withItem;
        }

        /// <summary>
        /// The supplier call of each window; storeCode is the supplier's store code.
        /// </summary>
        protected abstract Task<string> CallProvider(SolusSaaS provider, string company, string storeCode, string labelCode, string itemID);

        /// <summary>
        /// The workstation's entry of the ConfGeneric BravaVan/Settings JSON, matched on StoreID, or
        /// null when the row or the store is missing.
        /// </summary>
        private static JToken FindStore(ISmartApp smartApp)
        {
            string settings = new toSQL(smartApp).SearchDatabase("ConfGeneric", new List<toSQL.SQLBuilderTextKey>
            {
                new toSQL.SQLBuilderTextKey { Key = "Key1", Value = "BravaVan" },
                new toSQL.SQLBuilderTextKey { Key = "Key2", Value = "Settings" }
            }, "SettingValue");
            if (settings == "")
            {
                return null;
            }

            // Compared as text, so a StoreID stored in the JSON as 3 or as "3" both match store 3.
            string storeID = smartApp.Engine.SystemSettings.WorkstationInfo.StoreId.ToString();
            var stores = JObject.Parse(settings)["Stores"] as JArray;
            // The first entry with that StoreID wins; a JSON with no Stores array, or one that is
            // not an array, gives null.
            return stores?.FirstOrDefault(s => s["StoreID"].ToString() == storeID);
        }

        /// <summary>
        /// The store is read again on every click, so changed settings apply without reopening the
        /// window.
        /// </summary>
        private async void btOK_Click(object sender, EventArgs e)
        {
            string labelCode = txtLabel.Text.Trim();
            string itemID = txtItem.Text.Trim();
            if (labelCode == "")
            {
                MessageBox.Show("Indique o código da etiqueta.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var store = FindStore(SmartApp);
            if (store == null)
            {
                MessageBox.Show("Configuração de loja não encontrada!\nContacte o Administrador.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string result;
            // Disabled while the call is awaited, so a second click or Enter (the AcceptButton)
            // cannot start a second call.
            btOK.Enabled = false;
            try
            {
                // The password is kept encrypted in the settings. A decrypt or provider failure
                // lands in the catch below.
                string password = CryptoUtility.Decrypt(store["Password"].ToString(), CryptoUtility.GenericKey);
                var provider = new SolusSaaS(store["URL"].ToString(), store["URL2"].ToString(), store["User"].ToString(), password);
                result = await CallProvider(provider, store["Company"].ToString(), store["StoreCode"].ToString(), labelCode, itemID);
            }
            catch (Exception ex)
            {
                // The "Erro" prefix makes the check below show this with the error icon.
                result = "Erro: " + ex.Message;
            }
            btOK.Enabled = true;

            // The item's logs show the action when an item is known; otherwise the label code
            // stands in as the entity.
            string value = $"{Text} [{labelCode}] {result}";
            // Written for failed calls too. Value keeps at most 4000 characters, so a
            // 4100-character answer loses its last 100.
            new FrameworkHelper(SmartApp).AddSyncLogV2(new UX_SD_SyncLogs
            {
                Entity = "Item",
                EntityID = itemID != "" ? itemID : (ItemID != "" ? ItemID : labelCode),
                Key1 = LogKey,
                Key2 = store["StoreID"].ToString(),
                Value = value.Substring(0, Math.Min(4000, value.Length)),
                UserAlt = (int)SmartApp.Engine.SystemSettings.User.UserID,
                WorkstationID = (int)SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID,
                SessionID = (int)SmartApp.Engine.SystemSettings.TillSession.SessionID
            });

            // Only the icon depends on this: an empty answer, or one starting with "Falha" or
            // "Erro" in any case, counts as failed.
            bool failed = string.IsNullOrWhiteSpace(result) || result.StartsWith("Falha", StringComparison.OrdinalIgnoreCase) || result.StartsWith("Erro", StringComparison.OrdinalIgnoreCase);
            MessageBox.Show(result ?? string.Empty, "BravaVan", MessageBoxButtons.OK, failed ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            txtLabel = new TextBox();
            txtItem = new TextBox();
            btOK = new Button();
            btCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Etiqueta:";
            // 
            // txtLabel
            // 
            txtLabel.Location = new Point(80, 12);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new Size(220, 20);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 41);
            label2.Name = "label2";
            label2.Text = "Artigo:";
            // 
            // txtItem
            // 
            txtItem.Location = new Point(80, 38);
            txtItem.Name = "txtItem";
            txtItem.Size = new Size(220, 20);
            // 
            // btOK
            // 
            btOK.Location = new Point(124, 72);
            btOK.Name = "btOK";
            btOK.Size = new Size(85, 25);
            btOK.Click += new EventHandler(btOK_Click);
            // 
            // btCancel
            // 
            btCancel.Location = new Point(215, 72);
            btCancel.Name = "btCancel";
            btCancel.Size = new Size(85, 25);
            btCancel.Text = "Cancelar";
            btCancel.Click += new EventHandler((s, e) => Close());
            // 
            // FormLabelAction
            // 
            AcceptButton = btOK;
            CancelButton = btCancel;
            ClientSize = new Size(314, 110);
            Controls.Add(label1);
            Controls.Add(txtLabel);
            Controls.Add(label2);
            Controls.Add(txtItem);
            Controls.Add(btOK);
            Controls.Add(btCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
