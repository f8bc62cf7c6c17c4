using System;
using System.Drawing;
using System.Windows.Forms;
using S50cSys22;
using SmartFramework.Sage50c.Interfaces;
using SmartPay.Sage50c.Handlers;
using BravaVan.Service;
using BravaVan.Sage50c.Forms.Logs;

namespace BravaVan.Sage50c.Forms.Comm
{
    /// <summary>
    /// The label actions hub opened from the item window (with its item) and from the POS
    /// (without one). Each button opens the window that does the job.
    /// </summary>
    public class FormActions : Form
    {
        public ISmartApp SmartApp { get; set; }
        private readonly string ItemID;

        private Button btComm;
        private Button btAssign;
        private Button btUnassign;
        private Button btBlink;
        private Button btLogs;
        private Button btPrint;

        public FormActions(string itemID, ISmartApp smartApp)
        {
            SmartApp = smartApp;
            ItemID = itemID;
            InitializeComponent();
        }

        /// <summary>
        /// The back office hosts FormComm in the child window Sage handed over at start; the POS,
        /// or a start without that window, gets it as a dialog with its own buttons.
        /// </summary>
        private void btComm_Click(object sender, EventArgs e)
        {
            var moduleType = SmartApp.Engine.SystemSettings.Application.Module.ModuleType;
            bool isPOS = moduleType == ApplicationModuleType.amtPOSTouch || moduleType == ApplicationModuleType.amtPOSKey;
            if (!isPOS && SystemHandler.GeneralChildWindow != null)
            {
                new FormComm(ItemID, SmartApp).ShowWindow();
                return;
            }

            // Not disposed here: its send goes on after the dialog hides itself.
            new FormComm(ItemID, SmartApp, true).ShowDialog();
        }

        private void btAssign_Click(object sender, EventArgs e)
        {
            using (var form = new FormAssignLabel(SmartApp, ItemID)) form.ShowDialog();
        }

        private void btUnassign_Click(object sender, EventArgs e)
        {
            using (var form = new FormUnassignLabel(SmartApp, ItemID)) form.ShowDialog();
        }

        private void btBlink_Click(object sender, EventArgs e)
        {
            using (var form = new FormBlinkLabel(SmartApp, ItemID)) form.ShowDialog();
        }

        /// <summary>
        /// Without an item every log is listed.
        /// </summary>
        private void btLogs_Click(object sender, EventArgs e)
        {
            using (var form = new FormLogs(SmartApp, string.IsNullOrEmpty(ItemID), ItemID)) form.ShowDialog();
        }

        private void btPrint_Click(object sender, EventArgs e)
        {
            LabelsForm.ShowPrintDialog(SmartApp);
        }

        private void InitializeComponent()
        {
            btComm = new Button();
            btAssign = new Button();
            btUnassign = new Button();
            btBlink = new Button();
            btLogs = new Button();
            btPrint = new Button();
            SuspendLayout();
            // One column of equal buttons, in the order of the menu.
            Button[] buttons = { btComm, btAssign, btUnassign, btBlink, btLogs, btPrint };
            string[] names = { "btComm", "btAssign", "btUnassign", "btBlink", "btLogs", "btPrint" };
            string[] captions = { "Comunicar", "Atribuir", "Desatribuir", "Sinalizar", "Logs", "Impressão" };
            EventHandler[] clicks = { btComm_Click, btAssign_Click, btUnassign_Click, btBlink_Click, btLogs_Click, btPrint_Click };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(12, 12 + i * 40);
                buttons[i].Name = names[i];
                buttons[i].Size = new Size(200, 34);
                buttons[i].Text = captions[i];
                buttons[i].Click += clicks[i];
                Controls.Add(buttons[i]);
            }
            // 
            // FormActions
            // 
            ClientSize = new Size(224, 12 + buttons.Length * 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormActions";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Ações com etiquetas";
            ResumeLayout(false);
        }
    }
}
