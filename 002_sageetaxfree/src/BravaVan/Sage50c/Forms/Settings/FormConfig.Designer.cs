using System;
using System.Drawing;
using System.Windows.Forms;

namespace BravaVan.Sage50c.Forms.Settings
{
    public partial class FormConfig
    {
        private System.ComponentModel.IContainer components;

        private ComboBox cbStores;
        private Label label1;
        private GroupBox groupBox1;
        private Label label2;
        private ComboBox cbProvider;
        private Panel SubForm;
        private Label Version;
        private Label urlJaldaZo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cbStores = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            urlJaldaZo = new System.Windows.Forms.Label();
            Version = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            cbProvider = new System.Windows.Forms.ComboBox();
            SubForm = new System.Windows.Forms.Panel();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // cbStores
            // 
            cbStores.BackColor = System.Drawing.Color.White;
            cbStores.DropDownStyle = ComboBoxStyle.DropDownList;
            cbStores.Font = new Font("Microsoft Sans Serif", 8.25F);
            cbStores.FormattingEnabled = true;
            cbStores.Location = new Point(72, 37);
            cbStores.Name = "cbStores";
            cbStores.Size = new System.Drawing.Size(310, 21);
            cbStores.TabIndex = 98;
            cbStores.SelectedIndexChanged += new System.EventHandler(cbStore_SelectedIndexChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25F);
            label1.Location = new Point(26, 40);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(30, 13);
            label1.TabIndex = 99;
            label1.Text = "Loja:";
            // 
            // groupBox1
            // 
            groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
            groupBox1.Controls.Add(urlJaldaZo);
            groupBox1.Controls.Add(Version);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(cbProvider);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(cbStores);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox1.Font = new Font("Microsoft Sans Serif", 8.25F);
            groupBox1.Location = new Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(1098, 79);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            groupBox1.Text = "Configurar Loja";
            groupBox1.Enter += new System.EventHandler(groupBox1_Enter);
            // 
            // urlJaldaZo
            // 
            urlJaldaZo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            urlJaldaZo.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Underline, GraphicsUnit.Point, 0);
            urlJaldaZo.ForeColor = System.Drawing.Color.Blue;
            urlJaldaZo.Location = new Point(904, 43);
            urlJaldaZo.Name = "urlJaldaZo";
            urlJaldaZo.Size = new System.Drawing.Size(190, 20);
            urlJaldaZo.TabIndex = 103;
            urlJaldaZo.Text = "www.jaldazo.example";
            urlJaldaZo.TextAlign = ContentAlignment.TopCenter;
            urlJaldaZo.Click += new System.EventHandler(urlJaldaZo_Click);
            // 
            // Version
            // 
            Version.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            Version.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            Version.Location = new Point(904, 18);
            Version.Name = "Version";
            Version.Size = new System.Drawing.Size(190, 20);
            Version.TabIndex = 102;
            Version.Text = "BravaVan";
            Version.TextAlign = ContentAlignment.TopCenter;

            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25F);
            label2.Location = new Point(405, 40);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(49, 13);
            label2.TabIndex = 101;
            label2.Text = "Provider:";
            label2.Click += new System.EventHandler(label2_Click);
            // 
            // cbProvider
            // 
            cbProvider.BackColor = System.Drawing.Color.White;
            cbProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProvider.Enabled = false;
            cbProvider.Font = new Font("Microsoft Sans Serif", 8.25F);
            cbProvider.FormattingEnabled = true;
            cbProvider.Items.AddRange(new object[]{"<< Selecione o Provedor >>", "Solum SaaS", "Solum OnPrem"});
            cbProvider.Location = new Point(460, 37);
            cbProvider.Name = "cbProvider";
            cbProvider.Size = new System.Drawing.Size(174, 21);
            cbProvider.TabIndex = 100;
            cbProvider.SelectedIndexChanged += new System.EventHandler(cbProvider_SelectedIndexChanged);
            // 
            // SubForm
            // 
            SubForm.BackColor = System.Drawing.Color.Silver;
            SubForm.Dock = System.Windows.Forms.DockStyle.Fill;
            SubForm.Location = new Point(0, 79);
            SubForm.Name = "SubForm";
            SubForm.Size = new System.Drawing.Size(1098, 490);
            SubForm.TabIndex = 2;
            SubForm.Paint += new System.Windows.Forms.PaintEventHandler(SubForm_Paint);
            // 
            // FormConfig
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Control;
            ClientSize = new System.Drawing.Size(1098, 569);
            ControlBox = false;
            Controls.Add(SubForm);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "FormConfig";
            Text = "FormConfig";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Load += new System.EventHandler(FormConfig_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
