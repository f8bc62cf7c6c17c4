using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.Forms
{
    /// <summary>
    /// Markdown labels in one window over LabelStore: the rules (edit in the grid, Gravar), the
    /// printing of a one-time code for an item, and the List &amp; Label layouts.
    /// </summary>
    public class LabelsForm : Form
    {
        /// <summary>
        /// Layouts are kept under this SmartLabel project (0 holds the shared ones).
        /// </summary>
        const int ProjectId = 1;

        public ISmartApp SmartApp { get; set; }
        private readonly BindingList<LabelDef> Rules = new BindingList<LabelDef>();
        /// <summary>
        /// Used until the price lines load; new rows take it as their PriceLineId.
        /// </summary>
        private int FirstPriceLine = 1;

        private DataGridView gridRules;
        private DataGridViewComboBoxColumn colDiscount;
        private DataGridViewComboBoxColumn colPriceLine;
        private DataGridViewComboBoxColumn colLayout;
        private Panel panel1;
        private Button btSave;
        private Label label1;
        private ComboBox cbLayouts;
        private Button btImport;
        private Button btExport;
        private Button btDelete;
        private Button btRestore;
        private Label label2;
        private TextBox txtItem;
        private Label label3;
        private DateTimePicker dtValid;
        private Label label4;
        private NumericUpDown numCopies;
        private Button btPrint;

        public static void ShowPrintDialog(ISmartApp app)
        {
            using (var form = new LabelsForm(app))
            {
                form.ShowDialog();
            }
        }

        public LabelsForm(ISmartApp smartApp)
        {
            SmartApp = smartApp;
            InitializeComponent();
            colDiscount.DataSource = new[] { 1, 2, 3 }.Select(t => new KeyValuePair<int, string>(t, LabelStore.DiscountCaption(t))).ToList();
            // A new row starts active, as a percentage, valid from today for 7 days, with no
            // layout.
            Rules.AddingNew += (s, e) => e.NewObject = new LabelDef { Name = "", Active = true, DiscountType = 1, PriceLineId = FirstPriceLine, Days = 7, LayoutToUse = "", Tag = "", Start = DateTime.Today, End = DateTime.Today.AddDays(7) };
        }

        private void LabelsForm_Load(object sender, EventArgs e)
        {
            Run(() =>
            {
                var lines = LabelStore.LoadPriceLines(SmartApp);
                // An empty list throws here; Run shows the error and the column stays unbound.
                FirstPriceLine = lines[0].Id;
                colPriceLine.DataSource = lines;
            }, null);
            // Price lines and layouts are bound before the rules are added, so the combo columns
            // can show the stored values.
            LoadLayouts();
            Run(() =>
            {
                foreach (var rule in LabelStore.Load(SmartApp)) Rules.Add(rule);
            }, null);
        }

        /// <summary>
        /// The rule column also offers no layout at all.
        /// </summary>
        private void LoadLayouts()
        {
            var layouts = new List<LayoutOption>();
            // If loading fails, the list stays empty and the rule column still gets its blank
            // entry.
            Run(() => layouts = LabelStore.LoadAllLayouts(SmartApp, ProjectId), null);
            cbLayouts.DataSource = layouts;
            colLayout.DataSource = new[] { new LayoutOption { Id = "", Caption = "" } }.Concat(layouts).ToList();
        }

        /// <summary>
        /// Runs one action; its failure, or else the done text, goes to a message box.
        /// </summary>
        private void Run(Action action, string done)
        {
            try
            {
                action();
                if (done != null) MessageBox.Show(done, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited; otherwise its value would not be in Rules when saved.
            gridRules.EndEdit();
            Run(() => LabelStore.Save(SmartApp, Rules.ToList()), "Regras gravadas.");
            gridRules.Refresh();
        }

        /// <summary>
        /// Issues a code for the item under the selected rule and leaves the print request (layout,
        /// query and its parameters, copies) as a JSON file in the rule's PathToRequest.
        /// </summary>
        private void btPrint_Click(object sender, EventArgs e)
        {
            // With no current row, or on the grid's empty new row, there is no bound rule.
            var rule = gridRules.CurrentRow?.DataBoundItem as LabelDef;
            if (rule == null)
            {
                MessageBox.Show("Escolha uma regra.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string itemID = txtItem.Text.Trim();
            // numCopies keeps this within 1..999.
            int copies = (int)numCopies.Value;
            // Past dates become today, and the time part is dropped.
            DateTime validUntil = dtValid.Value.Date < DateTime.Today ? DateTime.Today : dtValid.Value.Date;
            try
            {
                // The request file is named after the issued code, so issuing comes first.
                string tag = LabelStore.Issue(SmartApp, rule.Id, itemID, validUntil, copies);
                string file = WriteRequest(rule, tag, itemID, validUntil, copies);
                PrintHookLogger.Info("Impressão " + tag + " artigo=" + itemID + " cópias=" + copies + " pedido=" + file);
                MessageBox.Show("Código " + tag + " emitido.\nPedido de impressão: " + file, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                PrintHookLogger.Info("Impressão falhou: " + ex.Message);
                MessageBox.Show(ex.Message, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The print request for an issued code, named after it. The label's barcode is the code
        /// and the item ("#TAG-ITEM"), the form the POS reads back (TransactionHandler.ApplyTag)
        /// and the sample layout's preview shows.
        /// </summary>
        internal static string WriteRequest(LabelDef rule, string tag, string itemID, DateTime validUntil, int copies)
        {
            // Always yyyy-MM-dd, whatever the workstation's regional settings.
            string date = validUntil.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var request = new
            {
                Tag = tag, ItemID = itemID, Copies = copies, ValidUntil = date,
                rule.LayoutType, LayoutID = rule.LayoutToUse, rule.PathToLayout, rule.Query,
                Parameters = new { ItemID = itemID, Barcode = tag + "-" + itemID, ValidUntil = date, RuleID = rule.TagId }
            };
            // Creates any missing folders and does nothing when the folder exists.
            Directory.CreateDirectory(rule.PathToRequest);
            // A request for the same code replaces the earlier file.
            string file = Path.Combine(rule.PathToRequest, tag + ".json");
            File.WriteAllText(file, JsonConvert.SerializeObject(request, Formatting.Indented));
            return file;
        }

        private void btImport_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Modelos (*.json)|*.json|Todos (*.*)|*.*" })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                Run(() => LabelStore.ImportLayout(SmartApp, ProjectId, File.ReadAllText(dialog.FileName)), "Modelo importado.");
            }
            // Reloaded whether the import worked or not; a cancelled dialog returns before this.
            LoadLayouts();
        }

        private void btExport_Click(object sender, EventArgs e)
        {
            var layout = cbLayouts.SelectedItem as LayoutOption;
            if (layout == null) return;
            string json = null;
            Run(() => json = LabelStore.ExportLayout(SmartApp, layout.Id), null);
            // Null means the export failed and Run has already shown the error.
            if (json == null) return;
            using (var dialog = new SaveFileDialog { Filter = "Modelos (*.json)|*.json", FileName = layout.Caption + ".json" })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                Run(() => File.WriteAllText(dialog.FileName, json), "Modelo exportado.");
            }
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            var layout = cbLayouts.SelectedItem as LayoutOption;
            if (layout == null) return;
            if (MessageBox.Show("Apagar o modelo " + layout.Caption + "?", "BravaVan", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            Run(() => LabelStore.DeleteLayout(SmartApp, layout.Id), "Modelo apagado.");
            LoadLayouts();
        }

        private void btRestore_Click(object sender, EventArgs e)
        {
            Run(() => LabelStore.RestoreSample(SmartApp, ProjectId), "MarkDownSample reposto.");
            LoadLayouts();
        }

        private void InitializeComponent()
        {
            gridRules = new DataGridView();
            colDiscount = new DataGridViewComboBoxColumn();
            colPriceLine = new DataGridViewComboBoxColumn();
            colLayout = new DataGridViewComboBoxColumn();
            panel1 = new Panel();
            btSave = new Button();
            label1 = new Label();
            cbLayouts = new ComboBox();
            btImport = new Button();
            btExport = new Button();
            btDelete = new Button();
            btRestore = new Button();
            label2 = new Label();
            txtItem = new TextBox();
            label3 = new Label();
            dtValid = new DateTimePicker();
            label4 = new Label();
            numCopies = new NumericUpDown();
            btPrint = new Button();
            ((ISupportInitialize)(gridRules)).BeginInit();
            ((ISupportInitialize)(numCopies)).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // gridRules
            // 
            gridRules.AutoGenerateColumns = false;
            gridRules.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridRules.Dock = DockStyle.Fill;
            gridRules.Name = "gridRules";
            gridRules.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Regra", Name = "colName", FillWeight = 200 });
            gridRules.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "Active", HeaderText = "Ativa", Name = "colActive", FillWeight = 40 });
            colDiscount.DataPropertyName = "DiscountType";
            colDiscount.DisplayMember = "Value";
            colDiscount.ValueMember = "Key";
            colDiscount.HeaderText = "Desconto";
            colDiscount.Name = "colDiscount";
            gridRules.Columns.Add(colDiscount);
            gridRules.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Value", HeaderText = "Valor", Name = "colValue", FillWeight = 60 });
            gridRules.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Days", HeaderText = "Dias", Name = "colDays", FillWeight = 40 });
            colPriceLine.DataPropertyName = "PriceLineId";
            colPriceLine.DisplayMember = "Caption";
            colPriceLine.ValueMember = "Id";
            colPriceLine.HeaderText = "Linha de preço";
            colPriceLine.Name = "colPriceLine";
            gridRules.Columns.Add(colPriceLine);
            colLayout.DataPropertyName = "LayoutToUse";
            colLayout.DisplayMember = "Caption";
            colLayout.ValueMember = "Id";
            colLayout.HeaderText = "Modelo";
            colLayout.Name = "colLayout";
            gridRules.Columns.Add(colLayout);
            gridRules.DataSource = Rules;
            // A stored value missing from a list (a layout since deleted) is shown blank, not
            // reported.
            gridRules.DataError += (s, e) => { };
            // 
            // panel1
            // 
            panel1.Controls.AddRange(new Control[] { btSave, label1, cbLayouts, btImport, btExport, btDelete, btRestore, label2, txtItem, label3, dtValid, label4, numCopies, btPrint });
            panel1.Dock = DockStyle.Bottom;
            panel1.Name = "panel1";
            panel1.Size = new Size(760, 80);
            // 
            // btSave
            // 
            btSave.Location = new Point(12, 8);
            btSave.Name = "btSave";
            btSave.Size = new Size(90, 25);
            btSave.Text = "Gravar";
            btSave.Click += new EventHandler(btSave_Click);
            // 
            // label1, cbLayouts and the layout buttons
            // 
            label1.AutoSize = true;
            label1.Location = new Point(130, 13);
            label1.Name = "label1";
            label1.Text = "Modelo:";
            cbLayouts.DisplayMember = "Caption";
            cbLayouts.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLayouts.Location = new Point(185, 10);
            cbLayouts.Name = "cbLayouts";
            cbLayouts.Size = new Size(210, 21);
            Button[] layoutButtons = { btImport, btExport, btDelete, btRestore };
            string[] names = { "btImport", "btExport", "btDelete", "btRestore" };
            string[] captions = { "Importar", "Exportar", "Apagar", "Repor" };
            EventHandler[] clicks = { btImport_Click, btExport_Click, btDelete_Click, btRestore_Click };
            for (int i = 0; i < layoutButtons.Length; i++)
            {
                layoutButtons[i].Location = new Point(405 + i * 87, 8);
                layoutButtons[i].Name = names[i];
                layoutButtons[i].Size = new Size(82, 25);
                layoutButtons[i].Text = captions[i];
                layoutButtons[i].Click += clicks[i];
            }
            // 
            // label2, txtItem, label3, dtValid, label4, numCopies, btPrint
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 49);
            label2.Name = "label2";
            label2.Text = "Artigo:";
            txtItem.Location = new Point(60, 46);
            txtItem.Name = "txtItem";
            txtItem.Size = new Size(150, 20);
            label3.AutoSize = true;
            label3.Location = new Point(225, 49);
            label3.Name = "label3";
            label3.Text = "Válido até:";
            dtValid.Format = DateTimePickerFormat.Short;
            dtValid.Location = new Point(295, 46);
            dtValid.Name = "dtValid";
            dtValid.Size = new Size(110, 20);
            dtValid.Value = DateTime.Today.AddDays(7);
            label4.AutoSize = true;
            label4.Location = new Point(420, 49);
            label4.Name = "label4";
            label4.Text = "Cópias:";
            numCopies.Location = new Point(470, 46);
            numCopies.Maximum = 999;
            numCopies.Minimum = 1;
            numCopies.Name = "numCopies";
            numCopies.Size = new Size(60, 20);
            numCopies.Value = 1;
            btPrint.Location = new Point(579, 43);
            btPrint.Name = "btPrint";
            btPrint.Size = new Size(169, 25);
            btPrint.Text = "Imprimir";
            btPrint.Click += new EventHandler(btPrint_Click);
            // 
            // LabelsForm
            // 
            ClientSize = new Size(760, 420);
            Controls.Add(gridRules);
            Controls.Add(panel1);
            Name = "LabelsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Etiquetas de remarcação";
            Load += new EventHandler(LabelsForm_Load);
            ((ISupportInitialize)(gridRules)).EndInit();
            ((ISupportInitialize)(numCopies)).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
