using System.Drawing;

namespace BravaVan.Sage50c.Forms.Providers
{
    partial class FormSolumOnPrem
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Details1 = new System.Windows.Forms.Panel();
            this.buttonTest = new System.Windows.Forms.Button();
            this.btDefault = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btSQL = new System.Windows.Forms.Button();
            this.cbLine = new System.Windows.Forms.ComboBox();
            this.Inactive = new System.Windows.Forms.CheckBox();
            this.txtStore = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.Company = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.URL = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.gridFields = new System.Windows.Forms.DataGridView();
            this.Details1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFields)).BeginInit();
            this.SuspendLayout();
            // 
            // Details1
            // 
            this.Details1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Details1.Controls.Add(this.buttonTest);
            this.Details1.Controls.Add(this.btDefault);
            this.Details1.Controls.Add(this.label1);
            this.Details1.Controls.Add(this.btSQL);
            this.Details1.Controls.Add(this.cbLine);
            this.Details1.Controls.Add(this.Inactive);
            this.Details1.Controls.Add(this.txtStore);
            this.Details1.Controls.Add(this.label8);
            this.Details1.Controls.Add(this.Company);
            this.Details1.Controls.Add(this.label7);
            this.Details1.Controls.Add(this.URL);
            this.Details1.Controls.Add(this.label4);
            this.Details1.Dock = System.Windows.Forms.DockStyle.Top;
            this.Details1.Location = new System.Drawing.Point(0, 0);
            this.Details1.Name = "Details1";
            this.Details1.Size = new System.Drawing.Size(1040, 81);
            this.Details1.TabIndex = 110;
            this.Details1.Paint += new System.Windows.Forms.PaintEventHandler(this.Details1_Paint);
            // 
            // buttonTest
            // 
            this.buttonTest.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTest.Location = new System.Drawing.Point(545, 11);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(76, 23);
            this.buttonTest.TabIndex = 127;
            this.buttonTest.Text = "Teste";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // btDefault
            // 
            this.btDefault.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btDefault.Location = new System.Drawing.Point(635, 42);
            this.btDefault.Name = "btDefault";
            this.btDefault.Size = new System.Drawing.Size(158, 28);
            this.btDefault.TabIndex = 127;
            this.btDefault.Text = "Repor Configurações";
            this.btDefault.UseVisualStyleBackColor = true;
            this.btDefault.Click += new System.EventHandler(this.btDefault_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(354, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 123;
            this.label1.Text = "Linha de Preço:";
            // 
            // btSQL
            // 
            this.btSQL.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSQL.Location = new System.Drawing.Point(635, 9);
            this.btSQL.Name = "btSQL";
            this.btSQL.Size = new System.Drawing.Size(158, 28);
            this.btSQL.TabIndex = 126;
            this.btSQL.Text = "Query SQL";
            this.btSQL.UseVisualStyleBackColor = true;
            this.btSQL.Click += new System.EventHandler(this.btSQL_Click);
            // 
            // cbLine
            // 
            this.cbLine.BackColor = System.Drawing.Color.White;
            this.cbLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbLine.FormattingEnabled = true;
            this.cbLine.Location = new System.Drawing.Point(442, 48);
            this.cbLine.Name = "cbLine";
            this.cbLine.Size = new System.Drawing.Size(179, 21);
            this.cbLine.TabIndex = 3;
            // 
            // Inactive
            // 
            this.Inactive.AutoSize = true;
            this.Inactive.Location = new System.Drawing.Point(476, 14);
            this.Inactive.Name = "Inactive";
            this.Inactive.Size = new System.Drawing.Size(58, 17);
            this.Inactive.TabIndex = 121;
            this.Inactive.TabStop = false;
            this.Inactive.Text = "Inativo";
            this.Inactive.UseVisualStyleBackColor = true;
            this.Inactive.CheckedChanged += new System.EventHandler(this.Inactive_CheckedChanged);
            // 
            // txtStore
            // 
            this.txtStore.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtStore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtStore.Location = new System.Drawing.Point(290, 49);
            this.txtStore.Name = "txtStore";
            this.txtStore.Size = new System.Drawing.Size(56, 20);
            this.txtStore.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label8.Location = new System.Drawing.Point(206, 52);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(81, 13);
            this.label8.TabIndex = 117;
            this.label8.Text = "Código da Loja:";
            // 
            // Company
            // 
            this.Company.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Company.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Company.Location = new System.Drawing.Point(83, 49);
            this.Company.Name = "Company";
            this.Company.Size = new System.Drawing.Size(110, 20);
            this.Company.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label7.Location = new System.Drawing.Point(15, 52);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(51, 13);
            this.label7.TabIndex = 115;
            this.label7.Text = "Empresa:";
            // 
            // URL
            // 
            this.URL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.URL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.URL.Location = new System.Drawing.Point(83, 12);
            this.URL.Name = "URL";
            this.URL.Size = new System.Drawing.Size(380, 20);
            this.URL.TabIndex = 0;
            this.URL.Text = "http://localhost:9001/dashboardWeb/common";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 111;
            this.label4.Text = "URL Artigos:";
            // 
            // gridFields
            // 
            this.gridFields.AllowUserToAddRows = false;
            this.gridFields.AllowUserToDeleteRows = false;
            this.gridFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridFields.Dock = System.Windows.Forms.DockStyle.Left;
            this.gridFields.Location = new System.Drawing.Point(0, 81);
            this.gridFields.Name = "gridFields";
            this.gridFields.RowHeadersWidth = 51;
            this.gridFields.Size = new System.Drawing.Size(621, 522);
            this.gridFields.TabIndex = 111;
            this.gridFields.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridFields_CellContentClick_1);
            this.gridFields.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.gridFields_DataError);
            this.gridFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridFields_KeyDown);
            this.gridFields.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridFields_KeyUp);
            // 
            // FormSolumOnPrem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridFields);
            this.Controls.Add(this.Details1);
            this.Name = "FormSolumOnPrem";
            this.Size = new System.Drawing.Size(1040, 603);
            this.Load += new System.EventHandler(this.FormSolum_Load);
            this.Details1.ResumeLayout(false);
            this.Details1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFields)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel Details1;
        private System.Windows.Forms.TextBox txtStore;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox Company;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox URL;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox Inactive;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbLine;
        private System.Windows.Forms.DataGridView gridFields;
        private System.Windows.Forms.Button btDefault;
        private System.Windows.Forms.Button btSQL;
        private System.Windows.Forms.Button buttonTest;
    }
}
