/*
 * Provides a store settings screen that the host application embeds through IChildPanel. It offers
 * a store list read from ConfStores, a provider list, and a panel area that hosts one
 * provider-specific settings form. The constructor runs InitializeComponent and then ApplyShell,
 * which takes the designer controls out of their designer layout and re-parents them into a card
 * layout with a save column on the right. On Load, LoadStores fills the store list and selects its
 * placeholder, which disables the provider list. Choosing a real store reads the shared
 * ConfGeneric JSON to preselect that store's saved provider and build the matching sub-form. Save
 * and FormIsValid delegate to the sub-form named by the current provider selection, keyed by
 * idStore.
 */
using ADODB;
using Microsoft.VisualBasic.Compatibility.VB6;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using S50cBL22;
using S50cData22;
using S50cSys22;
using S50cUtil22;
using SmartFramework.Core.Localization;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c;
using SmartFramework.Sage50c.Extensions;
using BravaVan.Core;
using BravaVan.Sage50c.Forms.Providers;
using stdole;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;
using GroupBox = System.Windows.Forms.GroupBox;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;
using Timer = System.Windows.Forms.Timer;

namespace BravaVan.Sage50c.Forms.Settings
{
    public partial class FormConfig : Form, S50cBL22.IChildPanel, ISettingsSave
    {
        public S50cBL22.IChildWindow childWindow { get; set; }
        public S50cBL22.IUITransaction uiTransactionManager;
        public S50cBL22.IUIMasterTable uiMasterTableManager;
        public S50cBL22.IUIMenu uiMenuManager;
        public App App { get; set; }
        public SmartApp SmartApp { get; set; }
        public string StoreSelected { get; set; } = "0";
        
        /// <summary>
        /// Value of the selected store item, set by cbStore_SelectedIndexChanged, where "0" means
        /// the placeholder. It is null until the first store selection, which LoadStores triggers
        /// during Load.
        /// </summary>
        public string idStore;
        /// <summary>
        /// Each field holds the most recently built sub-form for its provider. After a switch, a
        /// field can still point at a removed and disposed instance, so Save and FormIsValid only
        /// use the one matching the current provider selection.
        /// </summary>
        public FormSolumSaaS SolumSaaS;
        public FormSolumOnPrem SolumOnPrem;

        public FormConfig(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp)
        {
            // The cast requires the passed object to be a SmartApp; any other implementation of
            // the interface throws InvalidCastException here.
            SmartApp = (SmartApp)smartApp;
            InitializeComponent();

            urlJaldaZo.MouseEnter += Label_MouseEnter;
            urlJaldaZo.MouseLeave += Label_MouseLeave;
            // ApplyShell must run after InitializeComponent because it reuses and restyles the
            // control fields that the designer code creates.
            ApplyShell();
            // A provider panel taken off SubForm (Controls.Clear on every switch) is not used again.
            SubForm.ControlRemoved += (s, e) => e.Control.Dispose();
        }

        private void ApplyShell()
        {
            Font = new Font("Segoe UI", 9.25F);
            BackColor = Color.FromArgb(244, 246, 248);
            var surface = Color.FromArgb(236, 238, 241);

            // Clearing both collections detaches the designer controls so they can be re-added
            // into the new layout below.
            groupBox1.Controls.Clear();
            Controls.Clear();

            var rootLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                BackColor = BackColor,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            // Column 0 gives the content all remaining width, and column 1 is a fixed 168-pixel
            // action column.
            SetColumnStyles(rootLayout, new ColumnStyle(SizeType.Percent, 100F), new ColumnStyle(SizeType.Absolute, 168F));
            SetRowStyles(rootLayout, new RowStyle(SizeType.Percent, 100F));

            var content = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = surface,
                Padding = new Padding(20, 16, 20, 0),
                Margin = Padding.Empty
            };
            content.Paint += (sender, e) =>
            {
                var c = (Control)sender;
                using (var border = new Pen(Color.FromArgb(226, 232, 240)))
                {
                    // The -1 keeps the right and bottom edges of the one-pixel border inside the
                    // client area, so they are not clipped.
                    e.Graphics.DrawRectangle(border, 0, 0, c.Width - 1, c.Height - 1);
                }
            };

            var headerCard = new Panel
            {
                Dock = DockStyle.Top,
                Height = 48,
                BackColor = surface
            };
            urlJaldaZo.Dock = DockStyle.Right;
            urlJaldaZo.AutoSize = false;
            urlJaldaZo.Width = 170;
            urlJaldaZo.TextAlign = ContentAlignment.MiddleRight;
            urlJaldaZo.Font = new Font("Segoe UI", 9F, FontStyle.Underline);
            urlJaldaZo.ForeColor = Color.FromArgb(37, 91, 199);
            urlJaldaZo.BackColor = surface;

            Version.Dock = DockStyle.Bottom;
            Version.Height = 18;
            Version.TextAlign = ContentAlignment.MiddleLeft;
            Version.Font = new Font("Segoe UI", 8.25F);
            Version.ForeColor = Color.FromArgb(71, 85, 105);
            Version.BackColor = surface;

            headerCard.Controls.Add(new Label
            {
                Text = "BravaVan",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.TopLeft,
                Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.FromArgb(15, 23, 42),
                BackColor = surface
            });
            headerCard.Controls.Add(Version);
            // urlJaldaZo is added last, so it docks first and takes the full-height right strip.
            // Version then spans the bottom of the remaining width, and the title label fills the
            // rest.
            headerCard.Controls.Add(urlJaldaZo);

            var settingsRow = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 48,
                BackColor = surface,
                Margin = Padding.Empty
            };
            SetColumnStyles(settingsRow, new ColumnStyle(SizeType.Percent, 50F), new ColumnStyle(SizeType.Percent, 50F));
            // Row 0 holds the field labels at 16 px and row 1 the combos at 28 px, which fit the
            // 48 px row with 4 px to spare.
            SetRowStyles(settingsRow, new RowStyle(SizeType.Absolute, 16F), new RowStyle(SizeType.Absolute, 28F));

            label1.Text = "Loja";
            label2.Text = "Provider";
            StyleFieldLabel(label1, surface);
            StyleFieldLabel(label2, surface);
            StyleCombo(cbStores);
            StyleCombo(cbProvider);

            settingsRow.Controls.Add(label1, 0, 0);
            settingsRow.Controls.Add(label2, 1, 0);
            settingsRow.Controls.Add(cbStores, 0, 1);
            settingsRow.Controls.Add(cbProvider, 1, 1);

            SubForm.Dock = DockStyle.Fill;
            SubForm.BackColor = surface;
            SubForm.Margin = new Padding(0, 12, 10, 0);

            // Controls are added in reverse of their visual order. headerCard, added last, docks
            // first at the top, settingsRow sits under it, and SubForm fills what remains.
            content.Controls.Add(SubForm);
            content.Controls.Add(settingsRow);
            content.Controls.Add(headerCard);

            var actionBar = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(240, 240, 240),
                Padding = new Padding(10, 10, 10, 4),
                Margin = new Padding(8, 0, 0, 0)
            };
            SetColumnStyles(actionBar, new ColumnStyle(SizeType.Percent, 100F));
            SetRowStyles(actionBar, new RowStyle(SizeType.Absolute, 40F), new RowStyle(SizeType.Percent, 100F));

            var saveButton = new Button
            {
                Text = "Gravar",
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 0, 4),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(37, 91, 199),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            saveButton.FlatAppearance.BorderSize = 0;
            saveButton.Click += (object sender, EventArgs e) =>
            {
                // The button saves only when a real provider (index above the placeholder) and a
                // real store are chosen. Hosts that call SaveFromHost skip this check and rely on
                // Save's own store test.
                if (cbProvider.SelectedIndex <= 0 || string.IsNullOrEmpty(idStore) || idStore == "0")
                {
                    System.Windows.Forms.MessageBox.Show("Seleccione a loja e o provedor.", "BravaVan",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                Save();
            };

            actionBar.Controls.Add(saveButton, 0, 0);
            rootLayout.Controls.Add(actionBar, 1, 0);
            rootLayout.Controls.Add(content, 0, 0);
            Controls.Add(rootLayout);
        }

        private static void StyleFieldLabel(Label label, Color back)
        {
            label.TextAlign = ContentAlignment.BottomLeft;
            label.Dock = DockStyle.Fill;
            label.AutoSize = false;
            label.Font = new Font("Segoe UI Semibold", 9F);
            label.ForeColor = Color.FromArgb(30, 41, 59);
            label.BackColor = back;
            label.Margin = new Padding(0, 0, 12, 2);
        }

        private static void StyleCombo(ComboBox combo)
        {
            combo.Dock = DockStyle.Fill;
            combo.Font = new Font("Segoe UI", 9.25F);
            combo.Margin = new Padding(0, 0, 10, 0);
            combo.FlatStyle = FlatStyle.Standard;
        }

        /// <summary>
        /// Pads the style collection up to the requested count, sets ColumnCount, then overwrites
        /// the first entries in order. For a new table and two styles, two placeholder styles are
        /// added and then both are replaced. Any entries beyond the requested count are left as
        /// they are.
        /// </summary>
        private static void SetColumnStyles(TableLayoutPanel table, params ColumnStyle[] styles)
        {
            while (table.ColumnStyles.Count < styles.Length)
                table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnCount = styles.Length;
            for (var i = 0; i < styles.Length; i++)
                table.ColumnStyles[i] = styles[i];
        }

        /// <summary>
        /// Same padding-then-overwrite scheme as SetColumnStyles, applied to rows and RowCount.
        /// </summary>
        private static void SetRowStyles(TableLayoutPanel table, params RowStyle[] styles)
        {
            while (table.RowStyles.Count < styles.Length)
                table.RowStyles.Add(new RowStyle());
            table.RowCount = styles.Length;
            for (var i = 0; i < styles.Length; i++)
                table.RowStyles[i] = styles[i];
        }

        private void Label_MouseEnter(object sender, System.EventArgs e)
        {
            // Bold is added to the current style (underline stays); the replaced font is released.
            var font = urlJaldaZo.Font;
            urlJaldaZo.Font = new Font(font, font.Style | FontStyle.Bold);
            font.Dispose();
        }

        private void Label_MouseLeave(object sender, System.EventArgs e)
        {
            // Only the bold bit is cleared, so the underline set in ApplyShell survives repeated
            // enter and leave.
            var font = urlJaldaZo.Font;
            urlJaldaZo.Font = new Font(font, font.Style & ~FontStyle.Bold);
            font.Dispose();
        }

        /// <summary>
        /// Reads every ConfStores row into cbStores, after a placeholder item whose Value is "0".
        /// Items are appended rather than replaced, so each call adds another full set. The count
        /// test always passes because of the placeholder. Selecting index 0 raises
        /// cbStore_SelectedIndexChanged, which sets idStore to "0" and disables the provider list.
        /// </summary>
        private void LoadStores()
        {
            var dataProvider = SmartApp.Engine.DataManager.MainProvider;

            var sqlstoreconf = new SQLBuilder();
            sqlstoreconf.TableName = "ConfStores";
            var stores = dataProvider.ExecuteSelect(sqlstoreconf);
            cbStores.Items.Add(new ComboboxItem { Value = "0", Text = "<< Selecione a Loja >>" });
            // EOF ends the loop; MoveNext must run on every pass or the loop never finishes.
            while (!stores.EOF)
            {
                cbStores.Items.Add(new ComboboxItem
                {
                    Value = stores.Fields["StoreId"].Value.ToString(),
                    Text = stores.Fields["Description"].Value.ToString()
                });
                stores.MoveNext();
            }

            if (cbStores.Items.Count > 0)
                cbStores.SelectedIndex = 0;
            stores.Close();
        }

        private void FormConfig_Load(object sender, EventArgs e)
        {
            LoadStores();
            // A null assembly version leaves the text as "BravaVan V".
            Version.Text = "BravaVan V" + typeof(FormConfig).Assembly.GetName().Version?.ToString();
        }

        public bool BeforeCancel()
        {
            // The host's OK and Cancel are never blocked here; checking happens in FormIsValid and
            // in the save button.
            return true;
        }

        public bool BeforeOk()
        {
            return true;
        }

        public bool CheckIDValue(string value)
        {
            return true;
        }

        public bool OnMenuItem(string MenuItemID)
        {
            return true;
        }

        public void SetBackcolor(int value)
        {
            // Color.FromArgb(int) takes alpha from the top byte, so a value whose top byte is 0
            // gives a fully transparent colour.
            BackColor = Color.FromArgb(value);
        }

        public void SetFocus()
        {
            
        }

        /// <summary>
        /// Converts the twip sizes to pixels with the VB6 compatibility helpers, places the form at
        /// the host origin and shows it. Any failure is swallowed, leaving the previous bounds in
        /// place.
        /// </summary>
        [Obsolete]
        public void SetSize(float Width, float Height)
        {
            try
            {
                int intWidth = (int)Support.TwipsToPixelsX(Width);
                int intHeight = (int)Support.TwipsToPixelsY(Height);
                SetBounds(0, 0, intWidth, intHeight);
                Visible = true;
            }
            catch (Exception ex)
            {
            }
        }

        public string Description => Global.LabelDDConfiguration;
        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet.
        /// </summary>
        public int Handler => Handle.ToInt32();
        public StdPicture Picture => null;
        public string Title => "BravaVan";

        private void tabPage1_Click(object sender, EventArgs e)
        {
        }

        private void SubForm_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Writes the result to the Success property of result. With a real provider selected, that
        /// provider's sub-form decides, and a message appears when it fails. With the placeholder,
        /// no case matches and valid stays false unless the override below applies.
        /// SelectedItem.ToString() is the item text, which is what the cases compare against.
        /// </summary>
        public void FormIsValid(ExtendedEventResult result)
        {
            var valid = false;
            switch (cbProvider.SelectedItem.ToString())
            {
                case "Solum SaaS":
                    valid = SolumSaaS.FormIsValid();
                    if (!valid)
                        System.Windows.Forms.MessageBox.Show("Tem que preencher todos os campos");

                    break;
                case "Solum OnPrem":
                    valid = SolumOnPrem.FormIsValid();
                    if (!valid)
                        System.Windows.Forms.MessageBox.Show("Tem que preencher todos os campos");

                    break;
            }

            // No provider chosen and StoreSelected at "0" count as valid, so the screen can be
            // confirmed without configuring a store.
            if (cbProvider.SelectedIndex == 0 && StoreSelected == "0") valid = true;

            // Success is set by name, ignoring case, on the host's result object.
            result.SetPropertyIgnoreCase("Success", valid);
        }


        public void SaveFromHost() => Save();

        /// <summary>
        /// Forwards to the sub-form for the selected provider, keyed by idStore, and skips the
        /// placeholder store. Any exception, including one thrown by the sub-form, is shown as an
        /// error message instead of reaching the host.
        /// </summary>
        public void Save()
        {
            try
            {
                switch (cbProvider.SelectedItem.ToString())
                {
                    case "Solum SaaS":
                        if (idStore != "0") SolumSaaS.Save(idStore);
                        break;
                    case "Solum OnPrem":
                        if (idStore != "0") SolumOnPrem.Save(idStore);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocorreu um erro: " + ex.Message, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each change builds a fresh sub-form for the current idStore. Controls.Clear first
        /// removes the previous sub-form, which the ControlRemoved handler disposes. The default
        /// case covers the placeholder; setting SelectedIndex to 0 when it is already 0 raises no
        /// further event.
        /// </summary>
        private void cbProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbProvider.SelectedItem.ToString())
            {
                case "Solum SaaS":
                    SubForm.Controls.Clear();
                    SolumSaaS = new FormSolumSaaS(idStore, SmartApp);
                    SolumSaaS.Dock = DockStyle.Fill;
                    SubForm.Controls.Add(SolumSaaS);
                    break;
                case "Solum OnPrem":
                    SubForm.Controls.Clear();
                    SolumOnPrem = new FormSolumOnPrem(idStore, SmartApp);
                    SolumOnPrem.Dock = DockStyle.Fill;
                    SubForm.Controls.Add(SolumOnPrem);
                    break;
                default:
                    SubForm.Controls.Clear();
                    cbProvider.SelectedIndex = 0;
                    break;
            }
        }

        private void cbStore_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast expects every item to be a ComboboxItem, as LoadStores adds them.
            var selected = (ComboboxItem)cbStores.SelectedItem;
            idStore = selected.Value.ToString();
            if (idStore != "0")
            {
                // Resetting to the placeholder raises cbProvider_SelectedIndexChanged, which
                // clears SubForm, so no panel from the previous store stays visible while this
                // store's settings load.
                cbProvider.SelectedIndex = 0;
                SubForm.Controls.Clear();
                cbProvider.Enabled = true;
                var sqlSettings = new SQLBuilder();
                sqlSettings.TableName = "ConfGeneric";
                // Settings for all stores live in one ConfGeneric row keyed BravaVan/Settings.
                // Its SettingValue holds JSON such as {"Stores":[{"StoreID":"3","Provider":"Solum
                // OnPrem"}]}.
                sqlSettings.AddTextKey("Key1", "BravaVan");
                sqlSettings.AddTextKey("Key2", "Settings");

                var dataProvider = SmartApp.Engine.DataManager.MainProvider;
                var settings = dataProvider.ExecuteSelect(sqlSettings);
                // EOF here means no settings row exists yet; the store then keeps the placeholder
                // provider and an empty panel.
                if (!settings.EOF)
                {
                    var jsonManager = new JsonManager();

                    var jsonValue = settings.Fields["SettingValue"].Value.ToString();
                    settings.Close();

                    // Looks up the Provider of the Stores entry whose StoreID equals idStore; for
                    // the sample JSON above with idStore "3", this returns that entry's provider
                    // text.
                    var provider = jsonManager.GetFieldValue(jsonValue, "Stores", "StoreID", idStore, "Provider");

                    // With no entry for this store, the placeholder and the empty panel stay as
                    // they are.
                    if (provider == null)
                        return;

                    // One legacy stored value is mapped to the first real provider entry before
                    // the list is set.
                    if (provider == "Solum ESL")
                    {
                        provider = "Solum SaaS";
                    }

                    // On a DropDownList combo, setting Text selects the item with matching text,
                    // which raises cbProvider_SelectedIndexChanged and builds the panel. The
                    // switch below then builds it again, replacing and disposing the first
                    // instance. A name not in the list leaves the placeholder selected.
                    cbProvider.Text = provider;

                    switch (provider)
                    {
                        case "Solum SaaS":
                            SubForm.Controls.Clear();
                            SolumSaaS = new FormSolumSaaS(idStore, SmartApp);
                            SolumSaaS.Dock = DockStyle.Fill;
                            SubForm.Controls.Add(SolumSaaS);
                            break;
                        case "Solum OnPrem":
                            SubForm.Controls.Clear();
                            SolumOnPrem = new FormSolumOnPrem(idStore, SmartApp);
                            SolumOnPrem.Dock = DockStyle.Fill;
                            SubForm.Controls.Add(SolumOnPrem);
                            break;
                        // Any other stored provider name leaves no panel and the placeholder
                        // selected.
                        default:
                            SubForm.Controls.Clear();
                            cbProvider.SelectedIndex = 0;
                            break;
                    }
                }
                else
                {
                    settings.Close();
                }
            }
            else
            {
                // For the placeholder store, the provider list is reset and locked, so no sub-form
                // can be built without a store.
                cbProvider.SelectedIndex = 0;
                SubForm.Controls.Clear();
                cbProvider.Enabled = false;
            }
        }

        private void label2_Click(object sender, EventArgs e)
        {
        }

        public class JsonManager
        {
            /// <summary>
            /// Scans the array under token for the first element whose fieldIndex value, as a
            /// string, equals valueIndex, and returns that element's fieldName value as a string.
            /// For example, with "Stores", "StoreID" and "3", an entry with the number StoreID 3
            /// also matches, since it converts to "3". Returns null when parsing fails, the root is
            /// not an object, the token is missing or not an array, or nothing matches.
            /// </summary>
            public string GetFieldValue(string jsonValue, string token, string fieldIndex, string valueIndex,
                string fieldName)
            {
                try
                {
                    var json = JToken.Parse(jsonValue);

                    if (json.Type == JTokenType.Object)
                    {
                        // Access array
                        var stores = json[token];

                        if (stores != null && stores.Type == JTokenType.Array)
                            // Loop through each store itemarray
                            foreach (var store in stores)
                            {
                                // Elements that lack the field yield null and so never equal a
                                // non-null valueIndex.
                                var storeID = store[fieldIndex]?.ToString();

                                // Check if the provided Key matches the StoreID
                                if (storeID == valueIndex)
                                    // Retrieve and return FieldName
                                    return store[fieldName]?.ToString();
                            }
                    }
                }
                catch (JsonException ex)
                {
                    // Parse errors are written to the console and fall through to the null result.
                    Console.WriteLine("Erro ao analisar JSON: " + ex.Message);
                }

                // Return null if the desired value is not found
                return null;
            }
        }

        private void urlJaldaZo_Click(object sender, EventArgs e)
        {
            // Opens whatever text the label shows, so changing the label text changes what
            // Process.Start launches.
            Process.Start(urlJaldaZo.Text);
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {
        }
    }
}
