using System;
using System.Drawing;
using System.Windows.Forms;
using Dapper;
using Newtonsoft.Json;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.Forms.Providers
{
    /// <summary>
    /// Query editor of the provider pages. Executar runs the query with its parameters filled and
    /// lists the columns; the selected column is the key. Gravar hands back the JSON
    /// {QuerySQL, FieldsQuery, FieldIndex} through SaveButtonClicked.
    /// </summary>
    public class FormQuery : Form
    {
        public ISmartApp SmartApp { get; set; }
        public event Action<string> SaveButtonClicked;

        private readonly string PriceLine;
        private readonly string FieldIndex;

        private TextBox txtQuery;
        private Label label1;
        private ListBox lstColumns;
        private Button btRun;
        private Button btSave;
        private Button btCancel;

        public FormQuery(string priceLine, string querySQL, string fieldIndex, ISmartApp smartApp)
        {
            SmartApp = smartApp;
            PriceLine = priceLine;
            FieldIndex = fieldIndex;
            InitializeComponent();
            txtQuery.Text = querySQL;
        }

        /// <summary>
        /// The column names of the query run with @PriceLine, @ItemID and @StoreID as parameters,
        /// or null (with the error shown) when it fails.
        /// </summary>
        private string[] RunQuery()
        {
            try
            {
                string[] columns;
                // The query runs only to read its column names, with a fixed sample ItemID. No
                // rows are read.
                using (var connection = SmartApp.DTO.OpenConnection())
                using (var reader = connection.ExecuteReader(txtQuery.Text, new { PriceLine, ItemID = "1", StoreID = SmartApp.Engine.SystemSettings.WorkstationInfo.StoreId }))
                {
                    // Names come from the result schema, so a query that returns no rows still
                    // lists its columns.
                    columns = new string[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        columns[i] = reader.GetName(i);
                    }
                }

                // The key stays on the column picked before, or the saved one, when the query
                // still has it.
                string key = lstColumns.SelectedItem as string ?? FieldIndex;
                lstColumns.Items.Clear();
                lstColumns.Items.AddRange(columns);
                // A key the new columns lack leaves nothing selected.
                lstColumns.SelectedItem = key;
                return columns;
            }
            catch (Exception ex)
            {
                // On failure the previous column list and selection stay as they were.
                MessageBox.Show("Erro ao executar a consulta:\n" + ex.Message, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        private void btRun_Click(object sender, EventArgs e)
        {
            RunQuery();
        }

        /// <summary>
        /// The query is run again, so the columns handed back are those of the text saved.
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            var columns = RunQuery();
            if (columns == null)
            {
                return;
            }

            // With no column selected, the key passed in is handed back unchanged.
            string json = JsonConvert.SerializeObject(new { QuerySQL = txtQuery.Text, FieldsQuery = columns, FieldIndex = lstColumns.SelectedItem as string ?? FieldIndex });
            SaveButtonClicked?.Invoke(json);
            // OK is set only after a successful run. Cancelar and closing the window leave it
            // unset.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FormQuery_Load(object sender, EventArgs e)
        {
            // An empty query is not run on open, so no error box appears for a new page.
            if (!string.IsNullOrWhiteSpace(txtQuery.Text))
            {
                RunQuery();
            }
        }

        private void InitializeComponent()
        {
            txtQuery = new TextBox();
            label1 = new Label();
            lstColumns = new ListBox();
            btRun = new Button();
            btSave = new Button();
            btCancel = new Button();
            SuspendLayout();
            // 
            // txtQuery
            // 
            txtQuery.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtQuery.Font = new Font("Consolas", 9F);
            txtQuery.Location = new Point(12, 12);
            txtQuery.Multiline = true;
            txtQuery.Name = "txtQuery";
            txtQuery.ScrollBars = ScrollBars.Both;
            txtQuery.Size = new Size(560, 380);
            txtQuery.WordWrap = false;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Location = new Point(584, 12);
            label1.Name = "label1";
            label1.Text = "Campo chave:";
            // 
            // lstColumns
            // 
            lstColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            lstColumns.Location = new Point(584, 32);
            lstColumns.Name = "lstColumns";
            lstColumns.Size = new Size(190, 360);
            // 
            // btRun
            // 
            btRun.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btRun.Location = new Point(12, 404);
            btRun.Name = "btRun";
            btRun.Size = new Size(90, 27);
            btRun.Text = "Executar";
            btRun.Click += new EventHandler(btRun_Click);
            // 
            // btSave
            // 
            btSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btSave.Location = new Point(588, 404);
            btSave.Name = "btSave";
            btSave.Size = new Size(90, 27);
            btSave.Text = "Gravar";
            btSave.Click += new EventHandler(btSave_Click);
            // 
            // btCancel
            // 
            btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btCancel.Location = new Point(684, 404);
            btCancel.Name = "btCancel";
            btCancel.Size = new Size(90, 27);
            btCancel.Text = "Cancelar";
            btCancel.Click += new EventHandler((s, e) => Close());
            // 
            // FormQuery
            // 
            ClientSize = new Size(786, 443);
            Controls.Add(txtQuery);
            Controls.Add(label1);
            Controls.Add(lstColumns);
            Controls.Add(btRun);
            Controls.Add(btSave);
            Controls.Add(btCancel);
            Name = "FormQuery";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Consulta SQL";
            Load += new EventHandler(FormQuery_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
