/*
 * Lets an operator push item data (names, prices and, for one provider, barcodes) from the
 * database to each chosen store's provider: every item, only items changed since their last sent
 * price, or one item. Store settings live as JSON in the ConfGeneric row keyed BravaVan/Settings.
 * LoadStores fills the grid with each active store and its full JSON, and buttonSave_Click (also
 * reached through the Comunicar menu of the child window that ShowWindow builds) parses that JSON
 * again, fills the store's SQL template, reads the rows and sends them. A successful send writes
 * each item's price to ux_sd_extradata and adds a sync log row; the change filter compares against
 * those extra-data rows. Refresh_Store runs the same bulk send for the workstation's own store
 * without the grid, and the ID boxes, the type combo and their change handlers share state: a
 * resolved item description is what selects the single-item path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RoundedPanel;
using S50cBL22;
using S50cBO22;
using S50cData22;
using S50cDL22;
using S50cSys22;
using S50cUtil22;
using SmartFramework.Core.Extensions;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Helpers;
using SmartFramework.Sage50c.Interfaces;
using SmartPay.Sage50c.Handlers;
using BravaVan.Core.Providers;
using BravaVan.Sage50c.Forms;
using BravaVan.Sage50c.Forms.Logs;
using BravaVan.Sage50c.Properties;
using BravaVan.Sage50c.Settings;
using BravaVan.Sage50c.SQL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsInput;
using WindowsInput.Native;
using VBRUN;
using ADODB;

namespace BravaVan.Service
{
    /// <summary>
    /// The form is shown either as a plain dialog, with its own Comunicar and Cancelar buttons, or
    /// inside the host's child window through IChildPanel, where OnMenuItem sends menu actions to
    /// the same handlers. Layout depends on the module type. Touch POS gets larger fonts, the
    /// second ID and description row, and a rounded border drawn in Paint. Key POS gets a fixed
    /// dialog border and the button panel.
    /// </summary>
    public class FormComm : Form, IChildPanel, _IChildPanel
    {
        public ISmartApp SmartApp { get; set; }
        /// <summary>
        /// Static, so every instance of the form sees the same values. The setters are private, so
        /// only this class can assign them.
        /// </summary>
        public static string AccessToken { get; private set; }
        public static string RefreshToken { get; private set; }
        public static string SyncItemID { get; private set; }
        public static string SyncStoreID { get; private set; }
        public static string SyncProvider { get; private set; }
        public static string SyncURL { get; private set; }
        public static string SyncURL2 { get; private set; }
        public static string SyncUser { get; private set; }
        public static string SyncPassword { get; private set; }
        public static string SyncCompany { get; private set; }
        public static string SyncStore { get; private set; }
        public static string SyncToken { get; private set; }
        public static string SyncSql { get; private set; }

        /// <summary>
        /// Progress timer shared by Refresh_Store and buttonSave_Click. Its Tag holds the current
        /// int counter. Each send creates a new timer, and each path that starts one stops it and
        /// calls SingleStatusEnd with the same "timer1" key that SingleStatusStart received.
        /// </summary>
        private System.Windows.Forms.Timer _timer1;
        /// <summary>
        /// ShowWindow creates the child window and the three UI managers once, then reuses them on
        /// later calls.
        /// </summary>
        private IChildWindow childWindow;
        private IUITransaction uiTransactionManager;
        private IUIMasterTable uiMasterTableManager;
        private IUIMenu uiMenuManager;
        private System.Windows.Forms.Timer _progressTimer;
        /// <summary>
        /// Used as the width and height of each corner's arc rectangle, so a value of 30 bends each
        /// corner over 15 pixels.
        /// </summary>
        private readonly int _borderRadius = 30; // Raio dos cantos arredondados
        /// <summary>
        /// The Size at which the current rounded Region was built. FormComm_Paint compares it with
        /// Size and rebuilds the region only after a resize. It starts empty, so the first touch
        /// paint always builds the region.
        /// </summary>
        private Size _regionSize;

        /// <summary>
        /// Sends the key chord in txtItemID2_Enter.
        /// </summary>
        public InputSimulator InputSimulator { get; set; } = new InputSimulator();

        /// <summary>
        /// Static guard for ItemFind, shared by all instances. While one quick search is open, a
        /// second call from any form returns false instead of opening another.
        /// </summary>
        private static bool itemIsFinding = false;
        /// <summary>
        /// Raw settings JSON from the last LoadStores read.
        /// </summary>
        public string SettingValue;
        readonly double totalOfPoints = -1;
        readonly double pointsValue = -1;
        readonly double documentValue = -1;
        /// <summary>
        /// Both flags are set in the constructor from the module type. IsPOSTouch decides most
        /// layout branches here and in the combo and Paint handlers.
        /// </summary>
        public bool IsPOSTouch = false;
        public bool IsPOSKey = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView gridStores;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ComboBox cbType;
        private System.Windows.Forms.TextBox txtItemID;
        private System.Windows.Forms.Button btSearch;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txtItemDescription;
        private RoundedPanel.RoundedPanel roundedPanel1;
        private System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btSearch2;
        private System.Windows.Forms.TextBox txtItemID2;
        private System.Windows.Forms.TextBox txtItemDescription2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel3;

        // Construtor
        public FormComm(string itemID, ISmartApp smartApp, bool viewButtons = false)
        {
            // SmartApp has to be assigned first, because the module flags, the quick search and
            // the description lookups fired by the text boxes all go through it.
            SmartApp = smartApp;
            // Every control access below depends on this call. The order that follows also
            // matters: the module flags are set before cbType changes so its handler knows about
            // touch, and FormatFormPOS runs last so its visibility choices override the ones made
            // here.
            InitializeComponent();
            // Height of a single row. cbType_SelectedIndexChanged raises it to 86 for touch
            // single-item mode and sets it back to 46 otherwise.
            panel1.Height = 46;
            if (viewButtons)
            {
                // The form is made taller, to 516 pixels, only when the buttons are requested.
                // Otherwise the designer size is kept.
                this.Height = 480 + 36;
            }

            // The buttons sit in panel3, which the designer hides and only FormatFormPOS shows
            // (for touch or key POS). Outside those modules they stay out of view even when
            // viewButtons is true.
            this.buttonSave.Visible = viewButtons;
            this.btnCancel.Visible = viewButtons;

            IsPOSTouch = SmartApp.Engine.SystemSettings.Application.Module.ModuleType == ApplicationModuleType.amtPOSTouch;
            IsPOSKey = SmartApp.Engine.SystemSettings.Application.Module.ModuleType == ApplicationModuleType.amtPOSKey;

            if (IsPOSKey)
            {
                // Replaces the designer's borderless style for key POS, so that module gets a
                // normal dialog frame and the rounded border is never drawn.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
            }

            // Verificar se o itemID é válido
            if (itemID != null && itemID != "")
            {
                // Choosing "Artigo Único" fires cbType_SelectedIndexChanged right away. Setting
                // the text next fires txtItemID_TextChanged, and its description lookup is what
                // buttonSave_Click later checks to send only this item. An unknown ID leaves the
                // description empty, so the bulk path runs instead. A null or empty itemID leaves
                // the combo for FormComm_Load to set to index 0.
                cbType.SelectedIndex = 2;

                txtItemID.Text = itemID;
                // Shows the standard row. On touch, FormatFormPOS hides it again and shows the
                // large second row instead.
                txtItemID.Visible = true;
                txtItemDescription.Visible = true;
                btSearch.Visible = true;
            }

            FormatFormPOS();

        }
        /// <summary>
        /// Opens the host's item quick search. When the user picks an item, its ID is written into
        /// both ID boxes, and each assignment fires that box's TextChanged lookup. The method
        /// returns true only on a selection. The static itemIsFinding flag is cleared on both the
        /// normal and the exception path, so a failed search does not block later ones. An error is
        /// shown as a warning and the method returns false.
        /// </summary>
        bool ItemFind()
        {
            QuickSearch quickSearch = null;
            bool result = false;

            try
            {
                if (!itemIsFinding)
                {
                    itemIsFinding = true;
                    quickSearch = SmartApp.Engine.CreateQuickSearch(QuickSearchViews.qsvItem);
                    clsCollection searchParameters = new clsCollection();

                    // Each parameter takes its value from the host's quick-search defaults and
                    // binds to the @ name that the item view expects.
                    searchParameters.add(SmartApp.Engine.SystemSettings.QuickSearchDefaults.WarehouseID, "@WarehouseID");
                    searchParameters.add(SmartApp.Engine.SystemSettings.QuickSearchDefaults.PriceLineID, "@PriceLineID");
                    searchParameters.add(SmartApp.Engine.SystemSettings.QuickSearchDefaults.LanguageID, "@LanguageID");
                    searchParameters.add(SmartApp.Engine.SystemSettings.QuickSearchDefaults.DisplayDiscontinued, "@Discontinued");

                    // The @ctxBaseCurrency rate comes from the alternative currency's sale
                    // exchange when the start-up setting asks for it, and from the euro conversion
                    // rate otherwise.
                    if (SmartApp.Engine.SystemSettings.StartUpInfo.UseItemSearchAlterCurrency)
                    {
                        searchParameters.add(SmartApp.Engine.SystemSettings.AlternativeCurrency.SaleExchange, "@ctxBaseCurrency");
                    }
                    else
                    {
                        searchParameters.add(SmartApp.Engine.SystemSettings.QuickSearchDefaults.EuroConversionRate, "@ctxBaseCurrency");
                    }

                    quickSearch.Parameters = searchParameters;

                    // SelectValue returns true only when the user confirms a row. Cancelling
                    // leaves both ID boxes as they were.
                    if (quickSearch.SelectValue(null))
                    {
                        result = true;
                        var itemSelectedString = quickSearch.ValueSelectedString();
                        txtItemID.Text = itemSelectedString;
                        txtItemID2.Text = itemSelectedString;
                    }

                    itemIsFinding = false;
                }
            }
            catch (Exception e)
            {
                itemIsFinding = false;
                MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            quickSearch = null;

            return result;
        }


        /// <summary>
        /// Wraps this form in the host's general child window. The menu item IDs created here
        /// (OptionComm, OptionExit, OptionItem, OptionPortal, OptionLogs) are the exact strings
        /// OnMenuItem compares, so renaming one side silently disables that action.
        /// </summary>
        public void ShowWindow()
        {
            if (childWindow == null)
            {
                childWindow = SystemHandler.GeneralChildWindow.GetNewInstance();
            }

            #region Layout Definition

            childWindow.Caption = "Actualizar Etiquetas Eletrónicas";
            childWindow.IDFieldCaption = "Artigo:";
            childWindow.SearchButtonVisible = false;
            childWindow.NavigationButtonsVisible = false;
            childWindow.IDFieldVisible = false;
            childWindow.BorderStyle = FormBorderStyleConstants.vbFixedDouble;

            if (uiTransactionManager == null)
            {
                uiTransactionManager = SystemHandler.GeneralUITransaction;
            }

            if (uiMasterTableManager == null)
            {
                uiMasterTableManager = SystemHandler.GeneralUIMasterTable;
            }

            if (uiMenuManager == null)
            {
                uiMenuManager = SystemHandler.GeneralUIMenu;
            }

            ExtenderMenuItems menuItems = new ExtenderMenuItems();

            // atFormAction sends the click to OnMenuItem. atExit is handled by the host window.
            menuItems.Add("OptionComm", "Comunicar").ActionType = ExtenderActionType.atFormAction;
            menuItems.Add("OptionExit", "Cancelar").ActionType = ExtenderActionType.atExit;

            // gMenuGroup makes this entry a submenu holding the three child items below.
            // BeginGroup puts a separator before it.
            ExtenderMenuItem optionsGroup = menuItems.Add("xOpcoes", "Opções");
            optionsGroup.GroupType = ExtenderGroupType.gMenuGroup;
            optionsGroup.BeginGroup = true;

            optionsGroup.ChildItems.Add("OptionItem", "Artigos");
            optionsGroup.ChildItems.Add("OptionPortal", "Portal Solum");
            optionsGroup.ChildItems.Add("OptionLogs", "Logs");

            childWindow.MenuItems = menuItems;
            // Init hands this form over as the client panel before it is sized and shown. The menu
            // has to be set before this call.
            childWindow.Init(this);
            // The client area is sized from this form's current Width and Height, each multiplied
            // by 15.
            childWindow.SetClientArea(this.Width * 15, this.Height * 15);
            childWindow.CenterOnScreen();
            this.Visible = true;
            childWindow.Show();

            // A window that opens in browse state is switched to new so it starts in edit mode.
            if (childWindow.EditState == EditStateType.edsBrowse)
            {
                childWindow.EditState = EditStateType.edsNew;
            }

            #endregion
        }

        /// <summary>
        /// Reads the BravaVan settings row and adds one grid row per store whose Active is "1".
        /// FormComm_Load calls it after creating the columns, and the values passed to Rows.Add
        /// follow that column order: checked box, "ID - description", provider, store JSON. With no
        /// settings row, the grid stays empty.
        /// </summary>
        void LoadStores()
        {

            SQLBuilder sqlBuilderSelect = new SQLBuilder();
            sqlBuilderSelect.TableName = "ConfGeneric";
            sqlBuilderSelect.AddTextKey("Key1", "BravaVan");
            sqlBuilderSelect.AddTextKey("Key2", "Settings");
            var recordSet = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilderSelect);
            if (!recordSet.EOF)
            {

                // The same JSON is kept in SettingValue and then turned into typed objects.
                SettingValue = recordSet.Fields["SettingValue"].Value.ToString();
                // Deserializar o JSON para objetos RootObject
                RootObject settings = JsonConvert.DeserializeObject<RootObject>(SettingValue);

                foreach (var store in settings.Stores)
                {
                    // Active is compared as the string "1", so a store with "true", 1 as a number,
                    // or a missing value is left out of the grid.
                    if (store.Active == "1")
                    {
                        // Looks up the store's name in ConfStores by StoreID for the row label,
                        // for example "3 - Lisboa" when store 3's Description is Lisboa.
                        var storeDescription = new toSQL(SmartApp).SearchDatabase("ConfStores",
                                      new List<toSQL.SQLBuilderTextKey>
                                      {
                                         new toSQL.SQLBuilderTextKey {Key = "StoreID", Value = store.StoreID }
                                      },
                                      "Description");

                        // The hidden Settings cell holds this re-serialised store.
                        // buttonSave_Click reads keys such as QuerySQL, Fields and
                        // NumberItemsBatch from it by name, so a key only survives this round trip
                        // if the store type has a property for it.
                        string jsonStore = JsonConvert.SerializeObject(store);
                        // The leading true checks every active store by default.
                        gridStores.Rows.Add(true, store.StoreID + " - " + storeDescription, store.Provider, jsonStore);
                    }
                }

            }
        }

        private void FormComm_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when Comunicar shows the hidden dialog back (its handle went
            // with the modal loop); the grid is filled once, or the send loop meets its stores twice.
            if (gridStores.Columns.Count > 0) return;
            // Cria uma coluna de checkboxes
            DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
            // The columns are created in the order LoadStores fills them: checkbox, store label,
            // provider, hidden JSON.
            this.gridStores.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            checkBoxColumn.HeaderText = "";
            checkBoxColumn.Name = "checkBoxColumn";
            checkBoxColumn.Width = 40; // Define a largura da coluna
            // buttonSave_Click finds the checkbox by this name to decide which stores to send.
            this.gridStores.Columns.Add(checkBoxColumn);


            // Adiciona colunas adicionais
            this.gridStores.Columns.Add("Loja", "Loja");
            this.gridStores.Columns["Loja"].ReadOnly = true;
            this.gridStores.Columns["Loja"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


            this.gridStores.Columns.Add("Data", "Provedor");
            this.gridStores.Columns["Data"].Width = 150;
            this.gridStores.Columns["Data"].ReadOnly = true;
            this.gridStores.Columns["Data"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Adicionar uma nova coluna "Settings"
            this.gridStores.Columns.Add("Settings", "Settings");
            this.gridStores.Columns["Settings"].ReadOnly = true;
            // The store's full configuration stays in the row without being shown.
            this.gridStores.Columns["Settings"].Visible = false;
            // Carrega as lojas activas
            LoadStores();

            // Index 2 comes from a constructor item ID and is kept. Any other value becomes 0
            // ("Tudo"), which fires cbType_SelectedIndexChanged and hides and clears the item ID
            // row.
            if (cbType.SelectedIndex != 2)
            {
                cbType.SelectedIndex = 0;
            }

        }
        /// <summary>
        /// Adapts the designer layout to the module type. It has to run after the constructor's
        /// item-ID setup, because it overrides the visibility set there. Any exception is written
        /// to the console and the form keeps whatever layout it had reached.
        /// </summary>
        private void FormatFormPOS()
        {
            try
            {
                if (this.IsPOSTouch)
                {
                    this.roundedPanel1.Visible = true;

                    // ✅ Define um fundo claro e quadrado para destacar o formulário

                    this.BackColor = Color.White;
                    // The extra 100 by 50 pixels change Size, so the next FormComm_Paint rebuilds
                    // the rounded region to fit.
                    this.Width += 100;
                    this.Height += 50;

                    this.panel3.Visible = true;

                    this.txtItemID.Visible = false;
                    this.txtItemDescription.Visible = false;
                    this.btSearch.Visible = false;

                    this.txtItemID2.Visible = true;
                    this.txtItemDescription2.Visible = true;
                    this.btSearch2.Visible = true;

                    // Matches the combo's width to the large ID box above the grid.
                    cbType.Width = txtItemID2.Width;
                    btnCancel.Top = buttonSave.Top;
                    btnCancel.BackColor = Color.WhiteSmoke;
                    btnCancel.ForeColor = Color.Black;
                    btnCancel.Font = new Font("Segoe UI Variable", 14, FontStyle.Bold);
                    btnCancel.FlatStyle = FlatStyle.Flat;
                    btnCancel.FlatAppearance.BorderSize = 1;
                    btnCancel.FlatAppearance.BorderColor = Color.DimGray;
                    btnCancel.Height = 48;
                    // buttonSave copies its look from btnCancel just below, so btnCancel has to be
                    // styled and placed first. The two buttons end up identical and aligned 10
                    // pixels higher.
                    btnCancel.Top = btnCancel.Top - 10;



                    buttonSave.BackColor = btnCancel.BackColor;
                    buttonSave.ForeColor = btnCancel.ForeColor;
                    buttonSave.Font = btnCancel.Font;
                    buttonSave.FlatStyle = btnCancel.FlatStyle;
                    buttonSave.FlatAppearance.BorderSize = btnCancel.FlatAppearance.BorderSize;
                    buttonSave.FlatAppearance.BorderColor = btnCancel.FlatAppearance.BorderColor;
                    buttonSave.Height = btnCancel.Height;
                    buttonSave.Top = btnCancel.Top;

                    cbType.Font = btnCancel.Font;

                    gridStores.Font = new Font("Segoe UI Variable", 14, FontStyle.Bold);
                    // Taller rows and headers give touch-sized targets for the store checkboxes.
                    gridStores.RowTemplate.Height = 50;
                    gridStores.ColumnHeadersHeight = 40;



                }
                else
                {
                    // Outside touch, the header panel is hidden, so its height (42 in the
                    // designer) is taken off the form.
                    this.Height -= this.roundedPanel1.Height;

                    if (IsPOSKey)
                    {
                        panel3.Visible = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        // Método para encontrar todos os controles recursivamente
        private IEnumerable<Control> GetAllControls(Control container)
        {
            // Depth-first, pre-order walk. The container comes first, then each child's whole
            // subtree in Controls order. For panel1 it yields panel1, btSearch2, txtItemID2,
            // txtItemDescription2, cbType and so on. Items are produced lazily as the caller
            // enumerates.
            yield return container; // Retorna o controle atual
            foreach (Control c in container.Controls)
            {
                foreach (Control child in GetAllControls(c))
                {
                    yield return child; // Retorna os filhos recursivamente
                }
            }
        }

        // Exemplo: Exibir os tokens em um botão ou menu
        private void button2_Click(object sender, EventArgs e)
        {
            MessageBox.Show(AccessToken);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Border outline for FormComm_Paint. It uses the same four arcs as SetRoundedRegion but
        /// inset by one pixel, so the 2-pixel pen stays inside the clipped window. The arcs start
        /// at 180°, 270°, 0° and 90° and each sweeps 90°, going top-left, top-right, bottom-right,
        /// bottom-left. CloseFigure joins them with straight edges. The caller disposes the path.
        /// </summary>
        private GraphicsPath GetRoundedPath()
        {
            int radius = _borderRadius;
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            path.AddArc(new Rectangle(1, 1, radius, radius), 180, 90); // Top-left corner
            // With Width 800 and a 30-pixel rectangle, the top-right arc's rectangle starts at x =
            // 800 - 30 - 1 = 769.
            path.AddArc(new Rectangle(Width - radius - 1, 1, radius, radius), -90, 90); // Top-right corner
            path.AddArc(new Rectangle(Width - radius - 1, Height - radius - 1, radius, radius), 0, 90); // Bottom-right corner
            path.AddArc(new Rectangle(1, Height - radius - 1, radius, radius), 90, 90); // Bottom-left corner
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Clips the window to the rounded outline at the current Width and Height. The new Region
        /// is assigned before the old one is disposed, so the form never holds a disposed region.
        /// The path can be disposed at once, because the Region built from it keeps its own copy.
        /// </summary>
        private void SetRoundedRegion()
        {
            int radius = _borderRadius;
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            path.AddArc(new Rectangle(0, 0, radius, radius), 180, 90); // Top-left corner
            path.AddArc(new Rectangle(Width - radius, 0, radius, radius), -90, 90); // Top-right corner
            path.AddArc(new Rectangle(Width - radius, Height - radius, radius, radius), 0, 90); // Bottom-right corner
            path.AddArc(new Rectangle(0, Height - radius, radius, radius), 90, 90); // Bottom-left corner
            path.CloseFigure();
            var old = Region;
            Region = new Region(path);
            old?.Dispose();
            path.Dispose();
        }


        /// <summary>
        /// Index 2 ("Artigo Único") shows the item ID row that matches the mode and focuses it on
        /// touch. Any other index hides both rows, clears the ID, and on touch gives the vertical
        /// space back to the grid.
        /// </summary>
        private void cbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbType.SelectedIndex == 2)
            {
                // The standard row is shown only outside touch.
                btSearch.Visible = !IsPOSTouch;
                txtItemID.Visible = !IsPOSTouch;
                txtItemDescription.Visible = !IsPOSTouch;

                if (IsPOSTouch)
                {
                    // On touch, the large row is shown in place of the hidden standard one.
                    btSearch2.Visible = !btSearch.Visible;
                    txtItemID2.Visible = !txtItemID.Visible;
                    txtItemDescription2.Visible = !txtItemDescription.Visible;

                    // The header strip grows to 86 so the second row (top 46, height 29) fits
                    // under the combo. The grid panel shrinks to make room.
                    panel1.Height = 86;
                    panel2.Height = 309;

                    // Focusing the touch ID field opens the on-screen keyboard: its Enter handler
                    // sends Win+Ctrl+O once (a second send here would flip it shut again).
                    txtItemID2.Focus();
                    txtItemID2.SelectAll();
                    return;
                }
            }
            else
            {
                if (IsPOSTouch)
                {
                    // Restores the single-row heights that the touch single-item branch changed.
                    panel1.Height = 46;
                    panel2.Height = 345;
                }


                // Clearing txtItemID fires txtItemID_TextChanged, which empties both
                // descriptions. That is what sends the next run down the bulk path.
                txtItemID.Text = "";
                txtItemDescription.Text = string.Empty;
                btSearch.Visible = false;
                txtItemID.Visible = false;
                txtItemDescription.Visible = false;

                btSearch.Visible = false;
                txtItemID.Visible = false;
                txtItemDescription.Visible = false;
            }
        }

        /// <summary>
        /// Bulk send for the workstation's own store, without the grid. It finds the store by
        /// StoreID in the Stores array of the settings JSON, fills its SQL template, reads every
        /// row, maps the configured fields into article dictionaries and sends them all in one
        /// SendAllItems call. Because it is async void, the caller gets control back at the first
        /// await and cannot see completion. Failures inside the try end in an error box.
        /// </summary>
        public async void Refresh_Store(bool fullUpdate = false)
        {

            // Compared as a string with each store's StoreID text, so the JSON value has to match
            // exactly, for example "3" against "3".
            string storeID = SmartApp.Engine.SystemSettings.WorkstationInfo.StoreId.ToString();

            // 1. Obter a configuração geral com o provider
            var settingsJson = new toSQL(this.SmartApp).SearchDatabase("ConfGeneric",
                new List<toSQL.SQLBuilderTextKey>
                {
                        new toSQL.SQLBuilderTextKey { Key = "Key1",  Value = "BravaVan" },
                        new toSQL.SQLBuilderTextKey { Key = "Key2",  Value = "Settings"}
                }, "SettingValue");

            // An empty string means no BravaVan settings row exists.
            if (settingsJson == "")
            {
                MessageBox.Show("Configuração de loja não encontrada!\nContacte o Administrador.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var settingObject = JObject.Parse(settingsJson);

            var storesArray = settingObject["Stores"] as JArray;

            // The first matching store is used. If none matches, only a console line is written
            // and nothing is sent or shown.
            var storeObject = storesArray.FirstOrDefault(s => s["StoreID"].ToString() == storeID);
            if (storeObject != null)
            {
                string StoreID = storeObject["StoreID"].ToString();
                string Provider = storeObject["Provider"].ToString();
                string URL = storeObject["URL"].ToString();
                string URL2 = storeObject["URL2"].ToString();
                string User = storeObject["User"].ToString();
                string Password = SmartFramework.Core.Utilities.CryptoUtility.Decrypt(storeObject["Password"].ToString(), SmartFramework.Core.Utilities.CryptoUtility.GenericKey);
                string Company = storeObject["Company"].ToString();
                string StoreCode = storeObject["StoreCode"].ToString();
                var Active = storeObject["Active"].ToString();
                string PriceLine = storeObject["PriceLine"].ToString();
                string QuerySQL = storeObject["QuerySQL"].ToString();

                // Quotes are doubled inside the literal, so A'1 becomes 'A''1'. When the ID box is
                // empty, the template keeps the literal @ItemID.
                if (this.txtItemID.Text != "")
                {
                    QuerySQL = QuerySQL.Replace("@ItemID", $"'{this.txtItemID.Text.Replace("'", "''")}'");
                }

                // PriceLine and StoreID go in without quotes, so the template supplies any quoting
                // it needs.
                QuerySQL = QuerySQL.Replace("@PriceLine", PriceLine);
                QuerySQL = QuerySQL.Replace("@StoreID", StoreID);

                // The added clause needs the template to alias Item as i and to end where an AND
                // can follow. The change time is i.DtAlt as yyyy-mm-dd (style 120) plus HrAlt
                // turned into seconds by ×86400 (0.5 gives 43200 s, which style 108 shows as
                // 12:00:00). It is compared with the ux_sd_extradata DtAlt for that item. Items
                // with no extra-data row never match, so they are left out of a change run.
                if (!fullUpdate)
                {
                    // Same change filter as the "Alterações" option in buttonSave_Click. Without
                    // fullUpdate, only items changed since their last recorded price are read.
                    QuerySQL = QuerySQL + " AND EXISTS ( SELECT 1 FROM item i2 INNER JOIN ux_sd_extradata ux ON i2.itemid=ux.EntityID WHERE CONCAT(CONVERT(VARCHAR(10), i.DtAlt, 120),' ', CAST(CONVERT(VARCHAR,DATEADD(SECOND, i.HrAlt*86400, 0),108) AS TIME)) > CONCAT(CONVERT(VARCHAR(10), ux.DtAlt, 120),' ', cast(ux.DtAlt as time)) AND i.ItemID = i2.ItemID)";
                }

                // Each Field pairs Name, the article property, with Value, the recordset column it
                // is read from.
                var fields = storeObject["Fields"].ToObject<List<BravaVan.Sage50c.Settings.Field>>();

                // Only these two provider names are handled here. For any other provider, the
                // method ends without sending or showing anything.
                if (Provider == "Solum SaaS" || Provider == "Solum ESL")
                {
                    var provider = new BravaVan.Core.Providers.SolusSaaS(URL, URL2, User, Password);

                    try
                    {
                        // Criar uma barra de progresso visual
                        _timer1 = new System.Windows.Forms.Timer();
                        _timer1.Interval = 25;
                        // Each 25 ms tick reports one step more. The counter reports 1 to 101 and
                        // then starts over at 0, so the status bar cycles about every 2.5 seconds
                        // until the send finishes.
                        _timer1.Tick += (s, ee) =>
                        {
                            int progress = (int)_timer1.Tag;
                            SmartApp.Engine.DataManager.Events.SingleStatusProgressValues(++progress, 100);
                            if (progress > 100) progress = 0;
                            _timer1.Tag = progress;
                        };
                        _timer1.Tag = 0;
                        _timer1.Start();
                        SmartApp.Engine.DataManager.Events.SingleStatusStart("timer1", 1510008, 100);

                        int recordsAffected = 0;
                        int options = -1;
                        var recordSetItems = SmartApp.Engine.DataManager.MainProvider.Execute(QuerySQL, ref recordsAffected, ref options);

                        List<object> articlesResult = new List<object>();
                        while (!recordSetItems.EOF)
                        {
                            var article = new Dictionary<string, object>();

                            foreach (var field in fields)
                            {
                                // The type check requires Name to be a property of Article and the
                                // column name in Value to convert to that property's type.
                                // Otherwise the call throws into the catch below and no item is
                                // sent.
                                if (field.Name != "")
                                {
                                    PropertyInfo prop = typeof(BravaVan.Core.Providers.SolusSaaS.Article).GetProperty(field.Name);
                                    // valida o tipo do campo
                                    Convert.ChangeType(field.Value, prop.PropertyType);

                                    // A field with an empty column name is left out of the
                                    // article. A NULL column becomes an empty string through
                                    // ToString.
                                    if (field.Value != "")
                                    {
                                        string valueString = recordSetItems.Fields[field.Value].Value.ToString();
                                        article[field.Name] = valueString;
                                    }
                                }
                            }

                            articlesResult.Add(article);
                            recordSetItems.MoveNext();
                        }

                        // Projects each article into articleId, articleName and articlePrice,
                        // taken from the ITEM_ID, ITEM_NAME and SALE_PRICE keys when they were
                        // mapped and null otherwise. The whole dictionary is kept under data.
                        var dynamicItems = articlesResult.Select((item, index) =>
                        {
                            var dictItem = (Dictionary<string, object>)item;
                            return new
                            {
                                articleId = dictItem.ContainsKey("ITEM_ID") ? dictItem["ITEM_ID"] : null,
                                articleName = dictItem.ContainsKey("ITEM_NAME") ? dictItem["ITEM_NAME"] : null,
                                articlePrice = dictItem.ContainsKey("SALE_PRICE") ? dictItem["SALE_PRICE"] : null,
                                data = item
                            };
                        }).ToList();

                        // The whole list goes out in one request. This path has no batching.
                        string jsonArticles = JsonConvert.SerializeObject(dynamicItems, Formatting.Indented);
                        Console.WriteLine(jsonArticles);

                        string strResult = await provider.SendAllItems(Company, StoreCode, jsonArticles);
                        Console.WriteLine("Resposta da API: " + strResult);

                        // Failures are recognised by the text prefixes the provider returns. An
                        // empty or whitespace response also counts as a failure and goes to the
                        // catch.
                        if (string.IsNullOrWhiteSpace(strResult) ||
                            strResult.StartsWith("Falha ao enviar o artigo", StringComparison.OrdinalIgnoreCase) ||
                            strResult.StartsWith("Erro na solicitação HTTP", StringComparison.OrdinalIgnoreCase) ||
                            strResult.StartsWith("Falha ao obter o token", StringComparison.OrdinalIgnoreCase))
                        {
                            throw new Exception(strResult);
                        }

                        _timer1.Stop();
                        _timer1 = null;
                        SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                        // One log row covers the whole run, with an empty EntityID.
                        SmartFramework.Sage50c.EF.UX_SD_SyncLogs SDLog = new SmartFramework.Sage50c.EF.UX_SD_SyncLogs();
                        SDLog.Entity = "Item";
                        SDLog.EntityID = "";
                        SDLog.Key1 = "PRICE";
                        SDLog.Key2 = StoreID;
                        SDLog.Value = "Update All Items";
                        SDLog.WorkstationID = (int)SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID;
                        new FrameworkHelper(this.SmartApp).AddSyncLogV2(SDLog);

                        // The JSON is parsed back so each anonymous item's articleId and
                        // articlePrice can be read. Each sent item then gets its price written to
                        // extra data under that ID.
                        foreach (var sentArticle in JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonArticles))
                        {
                            string articleId = sentArticle["articleId"].ToString();
                            string articlePrice = sentArticle["articlePrice"]?.ToString();
                            new toSQL(this.SmartApp).WriteExtraData("Item", articleId, "PRICE", StoreID, "Change Price", articlePrice);
                        }

                        string caption = "BravaVan - Full Update";
                        if (!fullUpdate)
                        {
                            caption = "BravaVan - Change Update";
                        }

                        MessageBox.Show("Artigos atualizados com sucesso!", caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error: {ex}");
                        // Stops the progress display before the generic error box. The exception
                        // details go only to the console.
                        _timer1?.Stop();
                        _timer1 = null;

                        SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                        MessageBox.Show("Erro ao actualizar artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                Console.WriteLine("StoreID não encontrado");
            }
        }

        /// <summary>
        /// Runs a database lookup on every change, whether from a keystroke or from code, in
        /// ItemNames for LanguageID PTG. The quotes in the ID are doubled, so O'K is queried as
        /// 'O''K'. ShortDescription is preferred and Description is the fallback. Both description
        /// boxes are filled so either layout shows the name. No match clears both, which is how
        /// buttonSave_Click falls back to the bulk path.
        /// </summary>
        private void txtItemID_TextChanged(object sender, EventArgs e)
        {
            string sql = $@"select * from ItemNames where ItemID = '{txtItemID.Text.Replace("'", "''")}' and LanguageID='PTG'";

            int recordsAffected = 0;
            int options = -1;
            var recordset = SmartApp.Engine.DataManager.MainProvider.Execute(sql, ref recordsAffected, ref options);

            if (!recordset.EOF)
            {
                string description = !string.IsNullOrEmpty(recordset.Fields["ShortDescription"].Value?.ToString()) ? recordset.Fields["ShortDescription"].Value.ToString() : recordset.Fields["Description"].Value?.ToString();
                this.txtItemDescription.Text = description;
                this.txtItemDescription2.Text = description;

            }
            else
            {
                this.txtItemDescription.Text = "";
                this.txtItemDescription2.Text = "";
            }
        }

        // Busca os EANs (códigos de barras) do artigo na tabela POSIdentity pelo ItemID
        private Task<List<string>> GetEansAsync(string itemId)
        {
            // Returns an already completed task. The query runs on the caller's thread, so
            // awaiting it does not yield. Only non-null POSItemID values of the one item are
            // returned.
            string sql = "SELECT POSItemID FROM POSIdentity WHERE ItemID = @ItemID AND POSItemID IS NOT NULL";

            var list = SmartApp.DTO.Query<string>(sql, new { ItemID = itemId }, 30);

            return Task.FromResult(list);
        }

        // Busca EANs para múltiplos artigos em uma ÚNICA query (evitar N+1 queries desnecessárias)
        private Task<Dictionary<string, List<string>>> GetAllItemEansAsync(IEnumerable<string> itemIds)
        {
            // The result is keyed case-insensitively, so "a1" and "A1" share one entry. Blank IDs
            // are dropped and duplicates removed before querying.
            var eansCache = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var validIds = itemIds.Where(id => !string.IsNullOrWhiteSpace(id)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // No IDs means no query and an empty dictionary.
            if (validIds.Count == 0)
                return Task.FromResult(eansCache);

            // Fazer query em lotes de 500 para evitar limite de parâmetros
            const int batchSize = 500;
            // Queries in slices of 500. With 1200 IDs, three queries run, for 500, 500 and 200.
            for (int i = 0; i < validIds.Count; i += batchSize)
            {
                var batch = validIds.Skip(i).Take(batchSize).ToList();

                string sql = "SELECT ItemID, POSItemID FROM POSIdentity WHERE ItemID IN @ItemIDs";

                var results = SmartApp.DTO.Query<dynamic>(sql, new
                {
                    ItemIDs = batch
                }, 30);

                foreach (var row in results)
                {
                    string key = Convert.ToString(row.ItemID);
                    string val = Convert.ToString(row.POSItemID);

                    // Rows with a blank item or barcode are skipped. A barcode that repeats for
                    // the same item is stored once.
                    if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(val))
                    {
                        if (!eansCache.TryGetValue(key, out var list))
                        {
                            list = new List<string>();
                            eansCache[key] = list;
                        }
                        if (!list.Contains(val))
                            list.Add(val);
                    }
                }
            }

            // As in GetEansAsync, the work is already done, so this task is complete.
            return Task.FromResult(eansCache);
        }

        /// <summary>
        /// Sends each checked store in the grid. If a description was resolved for the ID box, one
        /// item goes through SendNewItem and its barcodes follow. Otherwise all rows from the
        /// store's SQL (only changed ones when "Alterações" is chosen) are sent through
        /// SendAllItems in batches. Success writes extra data and a sync log. Because it is async
        /// void, callers such as OnMenuItem get control back at the first await.
        /// </summary>
        private async void buttonSave_Click(object sender, EventArgs e)
        {
            // Hides the form only when it runs with its own buttons. In the child-window layout
            // the form stays visible during the send.
            if (buttonSave.Visible)
            {
                this.Hide();
            }

            // Commits a checkbox edit that is still pending. Without it, a box ticked just before
            // clicking would still read its old value.
            gridStores.EndEdit(); // Confirmar edições antes de ler os valores
            cbType.Focus();

            for (int i = 0; i < gridStores.Rows.Count; i++)
            {
                // An empty checkbox cell converts to false, so only ticked stores are sent.
                if (Convert.ToBoolean(gridStores.Rows[i].Cells["checkBoxColumn"].Value))
                {
                    // This is the store JSON that LoadStores put in the hidden column.
                    var storeJson = gridStores.Rows[i].Cells["Settings"].Value.ToString();
                    if (!string.IsNullOrEmpty(storeJson))
                    {
                        var storeObject = JObject.Parse(storeJson);

                        // Obter os valores das novas colunas (StoreID, Provider e Name)
                        var StoreID = storeObject["StoreID"].ToString();
                        var Provider = storeObject["Provider"].ToString();
                        var URL = storeObject["URL"].ToString();
                        var URL2 = storeObject["URL2"].ToString();
                        var User = storeObject["User"].ToString();
                        var Password = SmartFramework.Core.Utilities.CryptoUtility.Decrypt(storeObject["Password"].ToString(), SmartFramework.Core.Utilities.CryptoUtility.GenericKey);
                        var Company = storeObject["Company"].ToString();
                        var StoreCode = storeObject["StoreCode"].ToString();
                        var Active = storeObject["Active"].ToString();
                        var PriceLine = storeObject["PriceLine"].ToString();
                        var QuerySQL = storeObject["QuerySQL"].ToString();
                        // A missing or non-numeric NumberItemsBatch, such as "abc", becomes 0,
                        // which means one batch for all items. A value of "200" gives 200.
                        var NumberItemsBatch = storeObject["NumberItemsBatch"] != null && int.TryParse(storeObject["NumberItemsBatch"].ToString(), out var parsedBatch) ? parsedBatch : 0;

                        if (this.txtItemID.Text != "")
                        {
                            QuerySQL = QuerySQL.Replace("@ItemID", $"'{this.txtItemID.Text.Replace("'", "''")}'");
                        }

                        QuerySQL = QuerySQL.Replace("@PriceLine", PriceLine);
                        QuerySQL = QuerySQL.Replace("@StoreID", StoreID);

                        string typeMessage = "Comunicação de todos os items";
                        // Index 1 adds the same change filter as Refresh_Store and tags the log as
                        // a change run. Indexes 0 and 2 send whatever the template returns.
                        if (this.cbType.SelectedIndex == 1)
                        {
                            QuerySQL = QuerySQL + " AND EXISTS (SELECT 1  FROM item i2 INNER JOIN ux_sd_extradata ux ON i2.itemid=ux.EntityID WHERE CONCAT(CONVERT(VARCHAR(10), i.DtAlt, 120),' ', CAST(CONVERT(VARCHAR,DATEADD(SECOND, i.HrAlt*86400, 0),108) AS TIME)) > CONCAT(CONVERT(VARCHAR(10), ux.DtAlt, 120),' ', cast(ux.DtAlt as time)) AND i.ItemID = i2.ItemID)";

                            typeMessage = "Comunicação de alterações";
                        }

                        var fields = storeObject["Fields"].ToObject<List<BravaVan.Sage50c.Settings.Field>>();
                        // The same provider class is created for every provider name. The name
                        // only changes how rows are mapped and whether barcodes are sent.
                        BravaVan.Core.Interfaces.IProvider provider = new BravaVan.Core.Providers.SolusSaaS(URL, URL2, User, Password);

                        dynamic article = new ExpandoObject();

                        // A non-empty description, filled by the ID box lookups, is what selects
                        // the single-item path.
                        if (!string.IsNullOrEmpty(this.txtItemDescription.Text))
                        {
                            try
                            {
                                // Adds the item filter on alias I, on top of any @ItemID
                                // substitution already made.
                                QuerySQL = $"{QuerySQL} and I.ItemID = '{this.txtItemID.Text.Replace("'", "''")}'";
                                int recordsAffected = 0;
                                int options = -1;
                                var itemRecordSet = SmartApp.Engine.DataManager.MainProvider.Execute(QuerySQL, ref recordsAffected, ref options);

                                // If no row comes back, nothing is sent, no progress is started
                                // and no message appears. The form is shown again further down.
                                if (!itemRecordSet.EOF) //itens encontrados.
                                {
                                    // Criar uma barra de progresso visual
                                    _timer1 = new System.Windows.Forms.Timer();
                                    _timer1.Interval = 25;
                                    _timer1.Tick += (s, ee) =>
                                    {
                                        int progress = (int)_timer1.Tag;
                                        SmartApp.Engine.DataManager.Events.SingleStatusProgressValues(++progress, 100);
                                        if (progress > 100) progress = 0;
                                        _timer1.Tag = progress;
                                    };
                                    _timer1.Tag = 0;
                                    _timer1.Start();
                                    SmartApp.Engine.DataManager.Events.SingleStatusStart("timer1", 1510008, 100);
                                    // A configured column that the recordset does not have throws
                                    // on access and is skipped. NULL values are left off the
                                    // article.
                                    foreach (var field in fields)
                                    {
                                        if (!string.IsNullOrWhiteSpace(field.Name))
                                        {
                                            object value;
                                            try
                                            {
                                                value = itemRecordSet.Fields[field.Value].Value; // força o acesso
                                            }
                                            catch
                                            {
                                                continue;
                                            }

                                            if (value != null && value != DBNull.Value)
                                            {
                                                ((IDictionary<string, object>)article)[field.Name] = value.ToString();
                                            }
                                        }
                                    }

                                    string resultReceive = await provider.SendNewItem(Company, StoreCode, article);

                                    SmartApp.Logger.Debug($"Resposta da API: {resultReceive}");
                                    Console.WriteLine($"Resposta da API: {resultReceive}");

                                    // Success is recognised only when the response text contains
                                    // this exact quoted pair. Any other formatting or code takes
                                    // the error branch.
                                    if (resultReceive.Contains("\"responseCode\":\"200\""))
                                    {
                                        SmartFramework.Sage50c.EF.UX_SD_SyncLogs SDLog = new SmartFramework.Sage50c.EF.UX_SD_SyncLogs();

                                        SDLog.Entity = "Item";
                                        SDLog.EntityID = this.txtItemID.Text;
                                        SDLog.Key1 = "PRICE";
                                        SDLog.Key2 = StoreID;
                                        SDLog.Value = $"Comunicação de Item [{this.txtItemID.Text} - {this.txtItemDescription.Text}]";
                                        SDLog.UserAlt = (int)SmartApp.Engine.SystemSettings.User.UserID;
                                        SDLog.SessionID = (int)SmartApp.Engine.SystemSettings.TillSession.SessionID;
                                        SDLog.WorkstationID = (int)SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID;

                                        new FrameworkHelper(this.SmartApp).AddSyncLogV2(SDLog);

                                        // An unmapped or NULL SALE_PRICE is recorded empty (the
                                        // member was never set on the ExpandoObject).
                                        ((IDictionary<string, object>)article).TryGetValue("SALE_PRICE", out var salePrice);
                                        // The extra data is written under the ID box's text, the
                                        // same key the change filter joins on.
                                        new toSQL(this.SmartApp).WriteExtraData("Item", this.txtItemID.Text, "PRICE", StoreID, "Change Price", (string)salePrice);

                                        // Aplicar códigos de barras (EANs) após artigo estar actualizado
                                        var eansList = await GetEansAsync(this.txtItemID.Text);

                                        // The barcode update's return value is not checked. If the
                                        // call throws, the catch runs after the success log and
                                        // extra data have already been written.
                                        await provider.UpdateArticleBarcodes(Company, StoreCode, this.txtItemID.Text, eansList);

                                        _timer1.Stop();
                                        _timer1 = null;
                                        SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                                        MessageBox.Show("Artigo actulaizado com sucesso!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    else
                                    {
                                        // A response without the success pair stops the progress
                                        // display and points the user to the logs.
                                        _timer1.Stop();
                                        _timer1 = null;
                                        SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                                        MessageBox.Show("Erro ao actualizar artigo! Consulte os logs para mais detalhes.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed send (a provider call that throws) stops the progress bar
                                // and is reported; the window is shown again below.
                                Console.WriteLine($"Error: {ex}");
                                _timer1?.Stop();
                                _timer1 = null;
                                SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                                MessageBox.Show("Erro ao actualizar artigo! Consulte os logs para mais detalhes.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Criar uma barra de progresso visual
                                _timer1 = new System.Windows.Forms.Timer();
                                _timer1.Interval = 25;
                                _timer1.Tick += (s, ee) =>
                                {
                                    int progress = (int)_timer1.Tag;
                                    SmartApp.Engine.DataManager.Events.SingleStatusProgressValues(++progress, 100);
                                    if (progress > 100) progress = 0;
                                    _timer1.Tag = progress;
                                };
                                _timer1.Tag = 0;
                                _timer1.Start();

                                SmartApp.Engine.DataManager.Events.SingleStatusStart("timer1", 1510008, 100);

                                int recordsAffected = 0;
                                int options = -1;
                                // Runs the filled template once. Every row becomes one article.
                                var recordSetItems = SmartApp.Engine.DataManager.MainProvider.Execute(QuerySQL, ref recordsAffected, ref options);

                                // Campos configurados que existem no resultado da query
                                var fieldMappings = new List<Tuple<string, string>>();
                                foreach (var field in fields)
                                {
                                    if (field != null && !string.IsNullOrWhiteSpace(field.Name) && !string.IsNullOrWhiteSpace(field.Value))
                                    {
                                        try
                                        {
                                            // Each configured column is tested once against the
                                            // recordset. A missing column throws and is dropped,
                                            // so the row loop below needs no try.
                                            _ = recordSetItems.Fields[field.Value]; // força o acesso
                                            fieldMappings.Add(new Tuple<string, string>(field.Name, field.Value));
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                var dynamicItems = new List<dynamic>();

                                while (!recordSetItems.EOF)
                                {
                                    IDictionary<string, object> articleValues = new ExpandoObject();

                                    foreach (var mapping in fieldMappings)
                                    {
                                        var value = recordSetItems.Fields[mapping.Item2].Value;
                                        if (value != null && value != DBNull.Value)
                                        {
                                            articleValues[mapping.Item1] = value.ToString();
                                        }
                                    }

                                    // The case-insensitive copy becomes the item's data block.
                                    // articleId is removed from it so the top-level articleId is
                                    // the only one in any casing.
                                    var dictCase = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                                    foreach (var pair in articleValues)
                                    {
                                        dictCase[pair.Key] = pair.Value;
                                    }
                                    dictCase.Remove("articleId");

                                    // Garantir id não vazio
                                    string articleIdLocal = (Provider == "Solum OnPrem")
                                        ? Val(articleValues, "ARTICLE_ID", "ITEM_ID", "SKU", "articleId")
                                        : Val(articleValues, "SKU", "articleId", "ITEM_ID");

                                    // Adds STORE_CODE to the data for OnPrem only when the query
                                    // did not supply it.
                                    if (Provider == "Solum OnPrem" && !dictCase.ContainsKey("STORE_CODE"))
                                        dictCase["STORE_CODE"] = StoreCode;

                                    // If no ITEM_ID was mapped, the internal ID falls back to the
                                    // article ID. The barcode lookup and the extra-data key both
                                    // use this value.
                                    var itemIdInterno = Val(articleValues, "ITEM_ID") ?? articleIdLocal;
                                    var nomeArtigo = Val(articleValues, "ITEM_NAME", "articleName");
                                    var precoStr = Val(articleValues, "SALE_PRICE");
                                    // OnPrem takes NFC_URL from the row, or an empty string. Every
                                    // other provider gets the same fixed URL.
                                    var nfcLocal = (Provider == "Solum OnPrem")
                                        ? (Val(articleValues, "NFC_URL") ?? "")
                                        : "http://www.solum.com/p/B100001";

                                    dynamicItems.Add(new Dictionary<string, object>
                                    {
                                        ["articleId"] = articleIdLocal,
                                        ["SKU"] = articleIdLocal,
                                        ["ITEM_ID"] = itemIdInterno,
                                        ["articleName"] = nomeArtigo,
                                        ["nfcUrl"] = nfcLocal,
                                        ["articlePrice"] = precoStr,
                                        ["data"] = dictCase             // campos adicionais → vão para "data"
                                    });


                                    recordSetItems.MoveNext();
                                }

                                // NumberItemsBatch 0 means one batch of everything. With zero
                                // items the size is 0 and the batch loop never runs, because 0 < 0
                                // is false.
                                var itemsPerBatch = NumberItemsBatch == 0 ? dynamicItems.Count : NumberItemsBatch;

                                Dictionary<string, List<string>> eansCache = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                                // Barcodes are fetched only for this provider, once before
                                // batching, with one query per 500 distinct ITEM_IDs.
                                if (Provider == "Solum SaaS")
                                {
                                    var itemIds = dynamicItems
                                        .OfType<Dictionary<string, object>>()
                                        .Select(a => a.ContainsKey("ITEM_ID") ? a["ITEM_ID"]?.ToString() : null)
                                        .Where(id => !string.IsNullOrWhiteSpace(id))
                                        .Distinct(StringComparer.OrdinalIgnoreCase)
                                        .ToList();

                                    eansCache = await GetAllItemEansAsync(itemIds);
                                }

                                List<Tuple<string, string>> itemsSent = new List<Tuple<string, string>>();
                                List<Tuple<string, string>> itemsNotSent = new List<Tuple<string, string>>();

                                // For 1050 items in batches of 500, the starts are 0, 500 and
                                // 1000, giving batches of 500, 500 and 50.
                                for (var start = 0; start < dynamicItems.Count; start += itemsPerBatch)
                                {
                                    var batchRaw = dynamicItems.Skip(start).Take(itemsPerBatch).ToList();

                                    //  SÓ PARA O BATCH
                                    var batch = batchRaw
                                        .OfType<Dictionary<string, object>>()
                                        .Where(a => a.TryGetValue("articleId", out var v) && v != null && !string.IsNullOrWhiteSpace(v.ToString()))
                                        .ToList();

                                    var droppedBefore = batchRaw.Count - batch.Count;
                                    if (droppedBefore > 0)
                                        Console.WriteLine($"Ignorados {droppedBefore} artigos sem articleId no lote.");

                                    if (batch.Count == 0)
                                    {
                                        Console.WriteLine("Lote sem artigos válidos para envio.");
                                        continue;
                                    }

                                    // Each item is copied before articlePrice is removed, so the
                                    // batch keeps the price for the extra-data writes below.
                                    var jsonArticles = JsonConvert.SerializeObject(batch.Select(a =>
                                    {
                                        var d = new Dictionary<string, object>(a, StringComparer.OrdinalIgnoreCase);
                                        d.Remove("articlePrice"); // articlePrice não segue no envio
                                        return d;
                                    }).ToList(), Formatting.None);
                                    // The batch number is start / itemsPerBatch + 1, so start 1000
                                    // with size 500 prints batch 3.
                                    Console.WriteLine($"Lote {start / itemsPerBatch + 1}: {batch.Count} artigos, payload {jsonArticles.Length} chars");

                                    string strResult = await provider.SendAllItems(Company, StoreCode, jsonArticles);
                                    Console.WriteLine($"Resposta da API: {strResult}");

                                    // This is the reverse of the failure prefixes Refresh_Store
                                    // checks. Only a non-empty response without those prefixes
                                    // counts as accepted.
                                    if (!string.IsNullOrWhiteSpace(strResult) &&
                                        !strResult.StartsWith("Falha ao enviar o artigo", StringComparison.OrdinalIgnoreCase) &&
                                        !strResult.StartsWith("Erro na solicitação HTTP", StringComparison.OrdinalIgnoreCase) &&
                                        !strResult.StartsWith("Falha ao obter o token", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Barcodes go out only after the batch's articles were
                                        // accepted. Only items whose ITEM_ID has barcodes in
                                        // eansCache are included.
                                        if (Provider == "Solum SaaS" && provider is BravaVan.Core.Providers.SolusSaaS solusProvider)
                                        {
                                            // Submeter EANs em lote
                                            var eansMappingBulk = new List<BravaVan.Core.Providers.SolusSaaS.BarcodeMappingItem>();
                                            foreach (var batchItem in batch)
                                            {
                                                var articleIdStr = batchItem.ContainsKey("articleId") ? batchItem["articleId"]?.ToString() : null;
                                                var itemIdStr = batchItem.ContainsKey("ITEM_ID") ? batchItem["ITEM_ID"]?.ToString() : null;
                                                if (!string.IsNullOrWhiteSpace(articleIdStr) && !string.IsNullOrWhiteSpace(itemIdStr))
                                                {
                                                    eansCache.TryGetValue(itemIdStr, out var eansForItem);
                                                    if (eansForItem != null && eansForItem.Count > 0)
                                                    {
                                                        eansMappingBulk.Add(new BravaVan.Core.Providers.SolusSaaS.BarcodeMappingItem
                                                        {
                                                            articleId = articleIdStr,
                                                            stationCode = StoreCode,
                                                            eans = eansForItem
                                                        });
                                                    }
                                                }
                                            }

                                            if (eansMappingBulk.Count > 0)
                                            {
                                                var barcodesResultBatch = await solusProvider.UpdateArticleBarcodesBulk(Company, eansMappingBulk);
                                                Console.WriteLine("Resposta API EANs (lote): " + barcodesResultBatch);

                                                // If the barcode call fails, the whole batch counts
                                                // as not sent. No extra data is written for it, the
                                                // error is logged, and continue skips the success
                                                // writes below.
                                                if (string.IsNullOrWhiteSpace(barcodesResultBatch)
                                                    || barcodesResultBatch.StartsWith("Erro ao atualizar EANs", StringComparison.OrdinalIgnoreCase)
                                                    || barcodesResultBatch.StartsWith("Falha ao obter o token", StringComparison.OrdinalIgnoreCase)
                                                    || barcodesResultBatch.StartsWith("Erro na solicitação HTTP", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    foreach (var batchItem in batch)
                                                    {
                                                        string articleId = batchItem["articleId"]?.ToString();
                                                        string articlePrice = batchItem["articlePrice"]?.ToString();
                                                        itemsNotSent.Add(new Tuple<string, string>(articleId, articlePrice));
                                                    }

                                                    var SDLogEans = new SmartFramework.Sage50c.EF.UX_SD_SyncLogs
                                                    {
                                                        Entity = "Item",
                                                        EntityID = "ALL",
                                                        Key1 = "PRICE",
                                                        Key2 = StoreID,
                                                        Value = ($"{typeMessage} - Erro envio EANs lote: {barcodesResultBatch}").Substring(0, Math.Min(4000, ($"{typeMessage} - Erro envio EANs lote: {barcodesResultBatch}").Length)),
                                                        UserAlt = (int)this.SmartApp.Engine.SystemSettings.User.UserID,
                                                        WorkstationID = (int)this.SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID,
                                                        SessionID = (int)this.SmartApp.Engine.SystemSettings.TillSession.SessionID
                                                    };
                                                    new FrameworkHelper(this.SmartApp).AddSyncLogV2(SDLogEans);
                                                    continue;
                                                }
                                            }
                                        }

                                        // Each accepted item is counted for the final message, and
                                        // its price is written to extra data.
                                        foreach (var batchItem in batch)
                                        {
                                            string articleId = batchItem["articleId"]?.ToString();
                                            string articlePrice = batchItem["articlePrice"]?.ToString();

                                            itemsSent.Add(new Tuple<string, string>(articleId, articlePrice));
                                            // Keyed by ITEM_ID, the key the "Alterações" change filter joins on.
                                            new toSQL(this.SmartApp).WriteExtraData("Item", batchItem["ITEM_ID"]?.ToString(), "PRICE", StoreID, "Change Price", articlePrice);
                                        }

                                        var SDLog = new SmartFramework.Sage50c.EF.UX_SD_SyncLogs
                                        {
                                            Entity = "Item",
                                            EntityID = "ALL",
                                            Key1 = "PRICE",
                                            Key2 = StoreID,
                                            Value = ($"{typeMessage} -  Nº artigos com sucesso: {batch.Count}.").Substring(0, Math.Min(4000, ($"{typeMessage} -  Nº artigos com sucesso: {batch.Count}.").Length)),
                                            UserAlt = (int)this.SmartApp.Engine.SystemSettings.User.UserID,
                                            WorkstationID = (int)this.SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID,
                                            SessionID = (int)this.SmartApp.Engine.SystemSettings.TillSession.SessionID
                                        };
                                        new FrameworkHelper(this.SmartApp).AddSyncLogV2(SDLog);
                                    }
                                    else
                                    {
                                        // A rejected batch goes to itemsNotSent. Its extra data
                                        // stays untouched.
                                        foreach (var batchItem in batch)
                                        {
                                            string articleId = batchItem["articleId"]?.ToString();
                                            string articlePrice = batchItem["articlePrice"]?.ToString();
                                            itemsNotSent.Add(new Tuple<string, string>(articleId, articlePrice));
                                        }

                                        var SDLog = new SmartFramework.Sage50c.EF.UX_SD_SyncLogs
                                        {
                                            Entity = "Item",
                                            EntityID = "ALL",
                                            Key1 = "PRICE",
                                            Key2 = StoreID,
                                            Value = ($"{typeMessage} -  Nº artigos sem sucesso: {batch.Count}. Items: {string.Join(",", itemsNotSent.Skip(itemsNotSent.Count - batch.Count))}").Substring(0, Math.Min(4000, ($"{typeMessage} -  Nº artigos sem sucesso: {batch.Count}. Items: {string.Join(",", itemsNotSent.Skip(itemsNotSent.Count - batch.Count))}").Length)),
                                            UserAlt = (int)this.SmartApp.Engine.SystemSettings.User.UserID,
                                            WorkstationID = (int)this.SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID,
                                            SessionID = (int)this.SmartApp.Engine.SystemSettings.TillSession.SessionID
                                        };
                                        new FrameworkHelper(this.SmartApp).AddSyncLogV2(SDLog);
                                    }
                                }

                                _timer1.Stop();
                                _timer1 = null;

                                SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                                // The count covers only accepted items. Rejected and dropped ones
                                // show up only in the logs and on the console.
                                MessageBox.Show($"{itemsSent.Count} Artigos atualizados com sucesso!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                dynamicItems = null;
                                eansCache = null;
                                itemsSent = null;
                                itemsNotSent = null;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error: {ex}");
                                // Any exception in the bulk path stops the progress display and
                                // shows a generic error. The details go to the console.
                                _timer1.Stop();
                                _timer1 = null;

                                SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");

                                MessageBox.Show("Erro ao actualizar artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                        // Runs after each checked store. With several stores, the form reappears
                        // after the first one and stays visible while the rest are sent.
                        this.Show();

                        StoreID = null;
                        Provider = null;
                        URL = null;
                        URL2 = null;
                        User = null;
                        Password = null;
                        Company = null;
                        StoreCode = null;
                        typeMessage = null;
                        QuerySQL = null;
                    }
                }
            }

            // No checked store with settings: the window hidden above comes back.
            if (!this.Visible)
            {
                this.Show();
            }
        }

        // Devolve o primeiro valor não vazio entre as chaves indicadas
        internal static string Val(IDictionary<string, object> source, params string[] keys)
        {
            // Returns the first key whose value is neither null, DBNull nor blank text. For keys
            // "SKU","ITEM_ID" and values SKU=" ", ITEM_ID="A1", the result is "A1". If no key
            // qualifies, it returns null. Blank key names are skipped.
            foreach (var k in keys)
            {
                if (string.IsNullOrWhiteSpace(k)) continue;
                if (source.TryGetValue(k, out var v) && v != null && v != DBNull.Value)
                {
                    var s = v.ToString();
                    if (!string.IsNullOrWhiteSpace(s)) return s;
                }
            }
            return null;
        }

        /// <summary>
        /// For an item ID known to the cache, shows its ID and description in a message box. It
        /// returns true in every case, so the host never rejects an ID through it.
        /// </summary>
        public bool CheckIDValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (SmartApp.Engine.DSOCache.ItemProvider.ItemExist(value))
                {
                    bool Exist = false;
                    Item displayedItem = SmartApp.Engine.DSOCache.ItemProvider.GetItem(value, SmartApp.Engine.SystemSettings.BaseCurrency, ref Exist);
                    MessageBox.Show($"ItemId={displayedItem.ItemID}\r\nItem Name={displayedItem.Description}");
                }
            }

            return true;
        }

        /// <summary>
        /// Carries out the child window's menu actions by comparing the IDs that ShowWindow
        /// registered. Unknown IDs do nothing. It always returns true.
        /// </summary>
        public bool OnMenuItem(string MenuItemID)
        {

            if (MenuItemID == "OptionComm")
            {
                // Runs the same send as the Comunicar button. Because buttonSave_Click is async
                // void, this returns at its first await while the send goes on.
                this.buttonSave_Click(null, null);
            }
            else if (MenuItemID == "OptionExit")
            {
                // Ends the dialog with OK and releases the form.
                this.DialogResult = DialogResult.OK;
                this.Dispose();
                this.Close();
            }
            else if (MenuItemID == "OptionItem")
            {
                this.uiMasterTableManager.ShowItem(this.txtItemID.Text);
            }
            else if (MenuItemID == "OptionPortal")
            {
                // Opens the provider's web portal page in the default browser.
                System.Diagnostics.Process.Start("https://eu.common.solumesl.com/Product/ProductInfo");
            }
            else if (MenuItemID == "OptionLogs")
            {
                // Each click opens a new, non-modal logs window.
                var ShowPanel = new FormLogs(SmartApp, true);
                ShowPanel.Show();
            }

            return true;

        }

        /// <summary>
        /// The int is read as 32-bit ARGB: the top byte is alpha and the next three are red, green
        /// and blue.
        /// </summary>
        public void SetBackcolor(int value)
        {
            this.BackColor = Color.FromArgb(value);
        }

        /// <summary>
        /// The host's size and focus requests are ignored, so the form keeps the size it set for
        /// itself.
        /// </summary>
        public void SetSize(float Width, float Height)
        {
        }

        public void SetFocus()
        {
        }

        /// <summary>
        /// The host's OK and Cancel are never refused.
        /// </summary>
        public bool BeforeOk()
        {
            return true;
        }

        public bool BeforeCancel()
        {
            return true;
        }

        public string Description { get { return "My Form Description"; } }
        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet.
        /// </summary>
        public int Handler { get { return this.Handle.ToInt32(); } }
        public stdole.StdPicture Picture { get { return null; } }
        public string Title { get { return "My Title"; } }

        /// <summary>
        /// Both search buttons share this handler. ItemFind's result is not needed here, because
        /// the selected ID reaches the boxes through their TextChanged handlers.
        /// </summary>
        private void btSearch_Click(object sender, EventArgs e)
        {
            ItemFind();
        }

        private void gridStores_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// On a match, the ID is copied into txtItemID, whose own TextChanged lookup then fills
        /// both descriptions. This handler sets only the standard description itself. With no
        /// match, both descriptions are cleared and txtItemID keeps its previous text.
        /// </summary>
        private void txtItemID2_TextChanged(object sender, EventArgs e)
        {
            string sql = $@"select * from ItemNames where ItemID = '{txtItemID2.Text.Replace("'", "''")}' and LanguageID='PTG'";

            int recordsAffected = 0;
            int options = -1;
            var recordset = SmartApp.Engine.DataManager.MainProvider.Execute(sql, ref recordsAffected, ref options);

            if (!recordset.EOF)
            {
                string description = !string.IsNullOrEmpty(recordset.Fields["ShortDescription"].Value?.ToString()) ? recordset.Fields["ShortDescription"].Value.ToString() : recordset.Fields["Description"].Value?.ToString();
                this.txtItemDescription.Text = description;
                this.txtItemID.Text = this.txtItemID2.Text;
            }
            else
            {
                this.txtItemDescription.Text = "";
                this.txtItemDescription2.Text = "";
            }
        }

        private void FormComm_Paint(object sender, PaintEventArgs e)
        {
            if (!IsPOSTouch)
                return;

            // The region is rebuilt when the size has changed since the last paint, such as the
            // extra width and height added for touch (setting it repaints the window).
            if (_regionSize != Size)
            {
                _regionSize = Size;
                SetRoundedRegion();
            }

            // Draws the border on every touch paint with a 2-pixel gray antialiased pen along the
            // inset path. The using blocks dispose the pen and the path.
            using (Pen pen = new Pen(Color.Gray, 2)) // Defina a cor e a espessura da borda
            using (GraphicsPath border = GetRoundedPath())
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                e.Graphics.DrawPath(pen, border);
            }
        }

        /// <summary>
        /// The header's close image closes the form like Cancelar.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {

        }
        /// <summary>
        /// Sends the Windows+Ctrl+O chord each time the box gains focus, including clicking or
        /// tabbing back into it. Focus and SelectAll then keep the caret in the box with its text
        /// selected, so typing replaces the current ID.
        /// </summary>
        private void txtItemID2_Enter(object sender, EventArgs e)
        {
            InputSimulator.Keyboard.ModifiedKeyStroke(new[] { VirtualKeyCode.LWIN, VirtualKeyCode.CONTROL }, VirtualKeyCode.VK_O);

            txtItemID2.Focus();
            txtItemID2.SelectAll();
        }

        /// <summary>
        /// Designer components are released only when disposing is true. The base class then
        /// releases the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree. The header, input strip, grid and button panels are docked top,
        /// top, fill and bottom. Docking runs from the last-added control back, so panel3 takes the
        /// bottom first, then roundedPanel1 and panel1 stack at the top and panel2 fills the rest.
        /// btSearch2 reuses btSearch_Click. The form starts borderless, and the constructor and
        /// FormatFormPOS adjust it per module.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridStores = new System.Windows.Forms.DataGridView();
            this.buttonSave = new System.Windows.Forms.Button();
            this.cbType = new System.Windows.Forms.ComboBox();
            this.txtItemID = new System.Windows.Forms.TextBox();
            this.btSearch = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtItemDescription = new System.Windows.Forms.TextBox();
            this.roundedPanel1 = new RoundedPanel.RoundedPanel(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btSearch2 = new System.Windows.Forms.Button();
            this.txtItemID2 = new System.Windows.Forms.TextBox();
            this.txtItemDescription2 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.gridStores)).BeginInit();
            this.roundedPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridStores
            // 
            this.gridStores.AllowUserToAddRows = false;
            this.gridStores.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridStores.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridStores.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridStores.Location = new System.Drawing.Point(9, 6);
            this.gridStores.Name = "gridStores";
            this.gridStores.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.gridStores.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridStores.ShowCellErrors = false;
            this.gridStores.ShowCellToolTips = false;
            this.gridStores.ShowEditingIcon = false;
            this.gridStores.ShowRowErrors = false;
            this.gridStores.Size = new System.Drawing.Size(682, 298);
            this.gridStores.TabIndex = 112;
            this.gridStores.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridStores_CellContentClick);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(85)))), ((int)(((byte)(172)))));
            this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSave.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSave.ForeColor = System.Drawing.Color.White;
            this.buttonSave.Location = new System.Drawing.Point(569, 18);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(122, 31);
            this.buttonSave.TabIndex = 113;
            this.buttonSave.Text = "&Comunicar";
            this.buttonSave.UseVisualStyleBackColor = false;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // cbType
            // 
            this.cbType.BackColor = System.Drawing.Color.White;
            this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbType.FormattingEnabled = true;
            this.cbType.Items.AddRange(new object[] {
            "Tudo",
            "Alterações",
            "Artigo Único"});
            this.cbType.Location = new System.Drawing.Point(9, 6);
            this.cbType.Name = "cbType";
            this.cbType.Size = new System.Drawing.Size(129, 21);
            this.cbType.TabIndex = 126;
            this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);
            // 
            // txtItemID
            // 
            this.txtItemID.BackColor = System.Drawing.Color.Khaki;
            this.txtItemID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtItemID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtItemID.Location = new System.Drawing.Point(143, 7);
            this.txtItemID.Name = "txtItemID";
            this.txtItemID.Size = new System.Drawing.Size(98, 20);
            this.txtItemID.TabIndex = 124;
            this.txtItemID.Visible = false;
            this.txtItemID.TextChanged += new System.EventHandler(this.txtItemID_TextChanged);
            // 
            // btSearch
            // 
            this.btSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btSearch.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btSearch.BackgroundImage = BravaVan.Sage50c.Properties.Resources.Search_001_16;
            this.btSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btSearch.FlatAppearance.BorderSize = 0;
            this.btSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btSearch.Location = new System.Drawing.Point(658, 7);
            this.btSearch.Name = "btSearch";
            this.btSearch.Size = new System.Drawing.Size(32, 20);
            this.btSearch.TabIndex = 131;
            this.btSearch.UseVisualStyleBackColor = false;
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(419, 19);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(120, 29);
            this.btnCancel.TabIndex = 408;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtItemDescription
            // 
            this.txtItemDescription.BackColor = System.Drawing.Color.Silver;
            this.txtItemDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtItemDescription.Enabled = false;
            this.txtItemDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtItemDescription.Location = new System.Drawing.Point(247, 7);
            this.txtItemDescription.Name = "txtItemDescription";
            this.txtItemDescription.Size = new System.Drawing.Size(405, 20);
            this.txtItemDescription.TabIndex = 409;
            this.txtItemDescription.Visible = false;
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.roundedPanel1.BorderRadius = 30;
            this.roundedPanel1.Controls.Add(this.pictureBox1);
            this.roundedPanel1.Controls.Add(this.Label1);
            this.roundedPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.roundedPanel1.Location = new System.Drawing.Point(0, 0);
            this.roundedPanel1.Name = "roundedPanel1";
            this.roundedPanel1.RadiusButtonLeft = 1;
            this.roundedPanel1.RadiusButtonRight = 1;
            this.roundedPanel1.RadiusTopLeft = 30;
            this.roundedPanel1.RadiusTopRight = 30;
            this.roundedPanel1.Size = new System.Drawing.Size(701, 42);
            this.roundedPanel1.TabIndex = 410;
            this.roundedPanel1.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = BravaVan.Sage50c.Properties.Resources.Close1;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.Location = new System.Drawing.Point(660, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(41, 42);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // Label1
            // 
            this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label1.ForeColor = System.Drawing.Color.White;
            this.Label1.Location = new System.Drawing.Point(3, 7);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(695, 27);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "Comunicar Preços";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.btSearch2);
            this.panel1.Controls.Add(this.txtItemID2);
            this.panel1.Controls.Add(this.txtItemDescription2);
            this.panel1.Controls.Add(this.cbType);
            this.panel1.Controls.Add(this.txtItemID);
            this.panel1.Controls.Add(this.txtItemDescription);
            this.panel1.Controls.Add(this.btSearch);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 42);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(701, 29);
            this.panel1.TabIndex = 411;
            // 
            // btSearch2
            // 
            this.btSearch2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btSearch2.BackColor = System.Drawing.Color.LightGray;
            this.btSearch2.BackgroundImage = BravaVan.Sage50c.Properties.Resources.Search_001_16;
            this.btSearch2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btSearch2.FlatAppearance.BorderSize = 0;
            this.btSearch2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btSearch2.Location = new System.Drawing.Point(635, 46);
            this.btSearch2.Name = "btSearch2";
            this.btSearch2.Size = new System.Drawing.Size(54, 29);
            this.btSearch2.TabIndex = 412;
            this.btSearch2.UseVisualStyleBackColor = false;
            this.btSearch2.Visible = false;
            this.btSearch2.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // txtItemID2
            // 
            this.txtItemID2.BackColor = System.Drawing.Color.Khaki;
            this.txtItemID2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtItemID2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtItemID2.Location = new System.Drawing.Point(9, 46);
            this.txtItemID2.Name = "txtItemID2";
            this.txtItemID2.Size = new System.Drawing.Size(191, 29);
            this.txtItemID2.TabIndex = 410;
            this.txtItemID2.Visible = false;
            this.txtItemID2.TextChanged += new System.EventHandler(this.txtItemID2_TextChanged);
            this.txtItemID2.Enter += new System.EventHandler(this.txtItemID2_Enter);
            // 
            // txtItemDescription2
            // 
            this.txtItemDescription2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtItemDescription2.BackColor = System.Drawing.Color.Silver;
            this.txtItemDescription2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtItemDescription2.Enabled = false;
            this.txtItemDescription2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtItemDescription2.Location = new System.Drawing.Point(206, 46);
            this.txtItemDescription2.Name = "txtItemDescription2";
            this.txtItemDescription2.Size = new System.Drawing.Size(423, 29);
            this.txtItemDescription2.TabIndex = 411;
            this.txtItemDescription2.Visible = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.gridStores);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 71);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(701, 308);
            this.panel2.TabIndex = 412;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.buttonSave);
            this.panel3.Controls.Add(this.btnCancel);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 379);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(701, 64);
            this.panel3.TabIndex = 413;
            this.panel3.Visible = false;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // FormComm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(701, 443);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.roundedPanel1);
            this.Controls.Add(this.panel3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormComm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BravaVan";
            this.Load += new System.EventHandler(this.FormComm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormComm_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.gridStores)).EndInit();
            this.roundedPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
