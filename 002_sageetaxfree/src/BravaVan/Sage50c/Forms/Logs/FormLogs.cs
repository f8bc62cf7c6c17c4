using System.Drawing;
using System.Windows.Forms;
using SmartFramework.Core.Extensions;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.Forms.Logs
{
    /// <summary>
    /// The sync logs (UX_SD_SyncLogs), newest first: every entry, or only one item's.
    /// </summary>
    public class FormLogs : Form
    {
        public ISmartApp SmartApp { get; set; }

        private DataGridView gridLogs;

        public FormLogs(ISmartApp smartApp, bool allItems, string itemID = null)
        {
            SmartApp = smartApp;
            InitializeComponent();

            // The item is passed as a parameter, not joined into the text. ID DESC orders entries
            // that share the same DtAlt.
            string sql = "SELECT * FROM UX_SD_SyncLogs" + (allItems ? "" : " WHERE EntityID = @ItemID") + " ORDER BY DtAlt DESC, ID DESC";
            // A null item filters on an empty EntityID.
            gridLogs.DataSource = SmartApp.DTO.Query<UX_SD_SyncLogs>(sql, allItems ? null : new { ItemID = itemID ?? string.Empty }, 30);
            Text = allItems ? "Logs" : "Logs - Artigo " + itemID;
        }

        private void InitializeComponent()
        {
            gridLogs = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(gridLogs)).BeginInit();
            SuspendLayout();
            // 
            // gridLogs
            // 
            gridLogs.AllowUserToAddRows = false;
            gridLogs.AllowUserToDeleteRows = false;
            gridLogs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            gridLogs.Dock = DockStyle.Fill;
            gridLogs.Name = "gridLogs";
            gridLogs.ReadOnly = true;
            gridLogs.RowHeadersVisible = false;
            gridLogs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // FormLogs
            // 
            ClientSize = new Size(900, 450);
            Controls.Add(gridLogs);
            Name = "FormLogs";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(gridLogs)).EndInit();
            ResumeLayout(false);
        }
    }
}
