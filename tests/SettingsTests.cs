using BravaVan.Sage50c.Forms.Providers;
using BravaVan.Sage50c.Forms.Settings;
using BravaVan.Sage50c.Handlers;
using Newtonsoft.Json.Linq;
using S50cBL22;
using S50cSys22;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BravaVan.Tests
{
    /// <summary>
    /// The BravaVan page of Sage's parameters window, as the system-info handler puts it there
    /// (behind the licence: the handler is hooked here as the Extender would). The sample company
    /// has Loja 1 on Solum SaaS; Loja 2 is added unconfigured.
    /// </summary>
    public class SettingsTests : AddinTest
    {
        private readonly ExtenderEvents events = new ExtenderEvents();
        private SettingsPanel panel;

        public SettingsTests()
        {
            // Loja 2 has no BravaVan settings, so it opens with no provider.
            sample.Execute("INSERT INTO ConfStores (StoreID, Description) VALUES (2, 'Loja 2')");
            new SystemInfoHandler(app).SetEventHandler(events);
        }

        /// <summary>The host opens its parameters window: it takes the child panel and sizes it.</summary>
        private SettingsPanel Open()
        {
            // The host takes the page from the ChildPanel result value.
            panel = (SettingsPanel)events.RaiseOnInitialize().result.ResultData.get_Value("ChildPanel");
            panel.SetSize(18000, 11000);
            Dialogs.PumpUntil(() => panel.Visible);
            return panel;
        }

        private T Get<T>(string name) where T : Control => Dialogs.Find<T>(panel, name);
        private string Text(string name) => Get<Control>(name).Text;
        private void Fill(string name, string text) => Get<TextBox>(name).Text = text;
        /// <summary>
        /// Found by caption; Single fails if two buttons share it.
        /// </summary>
        private Button Button(string text) => All(panel).OfType<Button>().Single(b => b.Text == text);
        /// <summary>
        /// Every descendant, depth first.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        /// <summary>
        /// Null when that provider page is not shown.
        /// </summary>
        private T Page<T>() where T : Control => All(panel).OfType<T>().SingleOrDefault();
        private DataGridView Grid => Get<DataGridView>("gridFields");
        /// <summary>
        /// Each mapping row as "FIELD=column"; an unmapped field reads "FIELD=".
        /// </summary>
        private string[] Map => Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();

        private void Choose(string comboName, string text)
        {
            var combo = Get<ComboBox>(comboName);
            combo.SelectedItem = combo.Items.Cast<object>().Single(i => i.ToString() == text);
            // Lets the selection-change handlers run before the test reads the page.
            Application.DoEvents();
        }

        private JArray Stores() => (JArray)JObject.Parse((string)sample.Rows("SELECT SettingValue FROM ConfGeneric WHERE Key1 = 'BravaVan' AND Key2 = 'Settings'").Single()[0])["Stores"];

        private string Click(Button button, int seconds = 20)
        {
            dialogs.Texts.Clear();
            button.PerformClick();
            Dialogs.PumpUntil(() => dialogs.Texts.Count > 0, seconds);
            // Several messages are joined in the order shown.
            return string.Join(" / ", dialogs.Texts);
        }

        /// <summary>The query editor opened from the page: edit, run, pick the key column, Gravar.</summary>
        private void EditQuery(string query, string key, Action<FormQuery> seen = null)
        {
            // Registered before btSQL is pressed, since the editor opens during that click.
            dialogs.On<FormQuery>(f =>
            {
                seen?.Invoke(f);
                Dialogs.Find<TextBox>(f, "txtQuery").Text = query;
                Dialogs.Find<Button>(f, "btRun").PerformClick();
                // Only after the run: the column list is filled by the query.
                Dialogs.Find<ListBox>(f, "lstColumns").SelectedItem = key;
                Dialogs.Find<Button>(f, "btSave").PerformClick();
            });
            Get<Button>("btSQL").PerformClick();
        }

        [UiFact]
        public void SystemInfo_ShowsBravaVanPage_HostValidatesAndSaves()
        {
            Open();
            Assert.Equal("BravaVan", panel.Title);
            Choose("cbStores", "Loja 1");
            Assert.NotNull(Page<FormSolumSaaS>());

            Fill("User", "");
            // An empty User fails the host's validation with one message.
            var refused = events.RaiseOnValidating(null);
            Assert.False(refused.result.Success);
            Assert.Equal("Tem que preencher todos os campos", dialogs.Texts.Single());

            Fill("User", "admin");
            Fill("Company", "JLD2");
            Assert.True(events.RaiseOnValidating(null).result.Success);
            events.RaiseOnSave(null);
            Assert.Equal("JLD2", (string)Stores().Single()["Company"]);
        }

        [UiFact]
        public void FormConfig_ListsStores_OpensConfiguredStoreOnItsProvider_AsksForStoreAndProvider()
        {
            Open();
            var stores = Get<ComboBox>("cbStores");
            // The placeholder comes first, then the company's stores.
            Assert.Equal(new[] { "<< Selecione a Loja >>", "Loja 1", "Loja 2" }, stores.Items.Cast<object>().Select(i => i.ToString()));
            Assert.False(Get<ComboBox>("cbProvider").Enabled);
            Assert.Equal("Seleccione a loja e o provedor.", Click(Button("Gravar")));

            Choose("cbStores", "Loja 1");
            Assert.Equal("Solum SaaS", Text("cbProvider"));
            Assert.NotNull(Page<FormSolumSaaS>());

            Choose("cbStores", "Loja 2");
            Assert.Equal("<< Selecione o Provedor >>", Text("cbProvider"));
            Assert.True(Get<ComboBox>("cbProvider").Enabled);
            // An unconfigured store shows no provider page until one is chosen.
            Assert.Null(Page<FormSolumSaaS>());
            Assert.Equal("Seleccione a loja e o provedor.", Click(Button("Gravar")));
            // Nothing chosen still passes the host's validation.
            Assert.True(events.RaiseOnValidating(null).result.Success);

            Choose("cbProvider", "Solum OnPrem");
            Assert.NotNull(Page<FormSolumOnPrem>());
            Assert.Null(Page<FormSolumSaaS>());
        }

        [UiFact]
        public void SaaS_LoadsSavedStore_PriceLines_DefaultMap_AndReset()
        {
            Open();
            Choose("cbStores", "Loja 1");
            // Both URLs are built on the test server's root.
            Assert.Equal(root + "/common/api/v2/token", Text("URL"));
            Assert.Equal(root + "/common/api/v2/common/articles", Text("URL2"));
            Assert.Equal(new[] { "admin", "admin", "JLD", "LOJA1" }, new[] { Text("User"), Text("Password"), Text("Company"), Text("txtStore") });
            Assert.Equal(new[] { "1 - PVP 1" }, Get<ComboBox>("cbLine").Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal("1 - PVP 1", Text("cbLine"));
            Assert.Equal(2, Get<NumericUpDown>("NudNumberItemsBatch").Value);
            Assert.Equal(new[] { "ITEM_ID=ItemID", "ITEM_NAME=DescricaoCurta", "ITEM_DESCRIPTION=Descricao", "BARCODE=CodigoBarras", "SALE_PRICE=PrecoVendaCIVA", "SKU=ItemID" }, Map);

            // The confirmation is answered Yes; its question is the message read.
            dialogs.Answer = DialogResult.Yes;
            Assert.Equal("Deseja recarregar os valores padrão?", Click(Get<Button>("btDefault")));
            // The reset map holds 39 fields, ending with an empty NFC_DATA.
            Assert.Equal(39, Map.Length);
            Assert.Equal(new[] { "ITEM_ID=ItemID", "ITEM_NAME=DescricaoCurta" }, Map.Take(2));
            Assert.Equal("NFC_DATA=", Map.Last());

            Choose("cbStores", "Loja 2");
            Choose("cbProvider", "Solum SaaS");
            Assert.Equal("", Text("User"));
            // A store new to the provider gets empty fields and the 39-field default map.
            Assert.Equal(39, Map.Length);
        }

        [UiFact]
        public void SaaS_QueryEditor_RunsTheQuery_KeyColumn_GravarFillsTheGrid()
        {
            Open();
            Choose("cbStores", "Loja 1");
            string[] opened = null;
            // The query keeps the @ItemID parameter.
            EditQuery("select I.ItemID as ItemID, I.BarCode as CodigoBarras from Item I where I.ItemID <> @ItemID", "ItemID",
                f => opened = Dialogs.Find<ListBox>(f, "lstColumns").Items.Cast<string>().ToArray());

            // The editor opens with the saved query's columns.
            Assert.Equal(new[] { "ItemID", "DescricaoCurta", "Descricao", "CodigoBarras", "PrecoVendaCIVA" }, opened);
            // The value choices become an empty entry plus the new query's columns.
            Assert.Equal(new[] { "", "ItemID", "CodigoBarras" }, ((DataGridViewComboBoxColumn)Grid.Columns["Valor"]).Items.Cast<string>());
            // Fields whose column the new query lacks are left empty.
            Assert.Equal(new[] { "ITEM_ID=ItemID", "ITEM_NAME=", "ITEM_DESCRIPTION=", "BARCODE=CodigoBarras", "SALE_PRICE=", "SKU=ItemID" }, Map);
            Assert.Empty(dialogs.Texts);

            events.RaiseOnSave(null);
            var store = Stores().Single();
            // The picked key column is saved as FieldIndex.
            Assert.Equal("ItemID", (string)store["FieldIndex"]);
            Assert.StartsWith("select I.ItemID as ItemID, I.BarCode", (string)store["QuerySQL"]);
        }

        [UiFact]
        public void SaaS_TestConnection_FillsFieldNames_BadCredentialsShowError()
        {
            Open();
            Choose("cbStores", "Loja 1");
            Assert.Equal("Credenciais testadas com sucesso.", Click(Get<Button>("buttonTest")));
            // A good test replaces the grid's field names with the server's.
            Assert.Equal(server.FieldNames, Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            // Existing mappings are kept for fields still there.
            Assert.Equal("SALE_PRICE=PrecoVendaCIVA", Map[4]);

            Fill("Password", "outra");
            Assert.Equal("Erro ao conectar o serviço Solum SaaS. Verifique as credenciais.", Click(Get<Button>("buttonTest")));
        }

        [UiFact]
        public void SaaS_Save_UpdatesStore_AppendsNewOne_PasswordEncrypted()
        {
            Open();
            Choose("cbStores", "Loja 1");
            Fill("txtStore", "LOJA9");
            events.RaiseOnSave(null);
            var first = Stores().Single();
            Assert.Equal("LOJA9", (string)first["StoreCode"]);
            // Stored encrypted; it decrypts with the generic key.
            Assert.NotEqual("admin", (string)first["Password"]);
            Assert.Equal("admin", CryptoUtility.Decrypt((string)first["Password"], CryptoUtility.GenericKey));

            Choose("cbStores", "Loja 2");
            Choose("cbProvider", "Solum SaaS");
            Fill("User", "u2"); Fill("Password", "p2"); Fill("Company", "JLD"); Fill("txtStore", "LOJA2");
            Assert.True(events.RaiseOnValidating(null).result.Success);
            // Gravar on a new store appends it after store 1.
            Button("Gravar").PerformClick();
            var stores = Stores();
            Assert.Equal(new[] { "1", "2" }, stores.Select(s => (string)s["StoreID"]));
            Assert.Equal("Solum SaaS", (string)stores[1]["Provider"]);
            Assert.Equal("p2", CryptoUtility.Decrypt((string)stores[1]["Password"], CryptoUtility.GenericKey));
            Assert.Empty(dialogs.Texts);
        }

        [UiFact]
        public void SaaS_StoredStoreWithoutFields_StillLoadsItsPage()
        {
            var settings = JObject.Parse((string)sample.Rows("SELECT SettingValue FROM ConfGeneric")[0][0]);
            ((JObject)settings["Stores"][0]).Remove("Fields");
            sample.Execute("UPDATE ConfGeneric SET SettingValue = @v", ("@v", settings.ToString()));
            Open();
            Choose("cbStores", "Loja 1");
            Assert.Equal(new[] { "JLD", "LOJA1" }, new[] { Text("Company"), Text("txtStore") });
        }

        [UiFact]
        public void Save_WithoutSettingsRow_WritesTheFirstOne()
        {
            sample.Execute("DELETE FROM ConfGeneric");
            Open();
            Choose("cbStores", "Loja 1");
            // With no settings row, no store has a provider yet.
            Assert.Equal("<< Selecione o Provedor >>", Text("cbProvider"));
            Choose("cbProvider", "Solum SaaS");
            Fill("User", "admin"); Fill("Password", "admin"); Fill("Company", "JLD"); Fill("txtStore", "LOJA1");
            events.RaiseOnSave(null);

            var store = Stores().Single();
            Assert.Equal("1", (string)store["StoreID"]);
            Assert.Equal("Solum SaaS", (string)store["Provider"]);
            Assert.Equal("LOJA1", (string)store["StoreCode"]);
        }

        [UiFact]
        public void OnPrem_DefaultMap_Reset_QueryEditor_Validation()
        {
            Open();
            Choose("cbStores", "Loja 2");
            Choose("cbProvider", "Solum OnPrem");
            Assert.Equal("http://localhost:9001/dashboardWeb/common", Text("URL"));
            Assert.Equal("1 - PVP 1", Text("cbLine"));
            // The OnPrem default map has 36 fields, starting with the store code.
            Assert.Equal(36, Map.Length);
            Assert.Equal(new[] { "STORE_CODE=Store_Code", "ARTICLE_ID=ItemID" }, Map.Take(2));

            Grid.Rows[0].Cells[1].Value = "";
            Fill("Company", "JLD"); Fill("txtStore", "LOJA2");
            Assert.False(events.RaiseOnValidating(null).result.Success);
            // Both messages, in this order.
            Assert.Equal(new[] { "Defina o campo Store_Code na função .", "Tem que preencher todos os campos" }, dialogs.Texts);

            dialogs.Answer = DialogResult.Yes;
            Click(Get<Button>("btDefault"));
            Assert.Equal("STORE_CODE=Store_Code", Map[0]);
            Assert.True(events.RaiseOnValidating(null).result.Success);

            // The default query is SQL Server's (ISNULL, TOP): SQLite refuses it when the editor opens.
            dialogs.Texts.Clear();
            EditQuery("select 'STORE CODE' as Store_Code, I.ItemID as ItemID from Item I", "ItemID");
            // The editor's default query fails as it opens; the typed query then runs.
            Assert.StartsWith("Erro ao executar a consulta", dialogs.Texts.Single());
            Assert.Equal(new[] { "", "Store_Code", "ItemID" }, ((DataGridViewComboBoxColumn)Grid.Columns["Valor"]).Items.Cast<string>());
            // BARCODE is left empty, since the typed query has no such column.
            Assert.Equal(new[] { "STORE_CODE=Store_Code", "ARTICLE_ID=ItemID", "BARCODE=" }, Map.Take(3));
        }

        [UiFact]
        public void OnPrem_TestButton_TestsTheTypedUrl()
        {
            Open();
            Choose("cbStores", "Loja 2");
            Choose("cbProvider", "Solum OnPrem");
            Fill("URL", root + "/dashboardWeb/common");
            Assert.Equal("URL testada com sucesso.", Click(Get<Button>("buttonTest")));
            // A wrong path: the server answers 404.
            Fill("URL", root + "/dashboardWeb/outra");
            Assert.Equal("Erro ao conectar o serviço Solum OnPrem. Verifique a URL.", Click(Get<Button>("buttonTest")));
        }

        [UiFact]
        public void OnPrem_Save_AppendsAndUpdates_KeepsTheOtherStores_OpensOnItsProvider()
        {
            Open();
            Choose("cbStores", "Loja 2");
            Choose("cbProvider", "Solum OnPrem");
            Fill("URL", root + "/dashboardWeb/common"); Fill("Company", "JLD"); Fill("txtStore", "LOJA2");
            // 'STORE CODE' in the query stands where the store code goes on saving.
            EditQuery("select 'STORE CODE' as 'Store_Code', I.ItemID as ItemID from Item I", "ItemID");
            events.RaiseOnSave(null);

            var stores = Stores();
            Assert.Equal(new[] { "1", "2" }, stores.Select(s => (string)s["StoreID"]));
            // Saving store 2 leaves store 1's entry untouched.
            Assert.Equal("2", (string)stores[0]["NumberItemsBatch"]);
            Assert.Equal("Solum OnPrem", (string)stores[1]["Provider"]);
            // Saved with the store code put in: 'STORE CODE' became 'LOJA2'.
            Assert.Equal("select 'LOJA2' as 'Store_Code', I.ItemID as ItemID from Item I", (string)stores[1]["QuerySQL"]);

            Choose("cbStores", "Loja 1");
            // Switching away and back reloads store 2 as saved.
            Choose("cbStores", "Loja 2");
            Assert.Equal("Solum OnPrem", Text("cbProvider"));
            Assert.Equal(root + "/dashboardWeb/common", Text("URL"));
            Fill("Company", "JLD2");
            Fill("txtStore", "LOJA3");
            events.RaiseOnSave(null);
            Assert.Equal(new[] { "JLD", "JLD2" }, Stores().Select(s => (string)s["Company"]));
            // The code is replaced again on the next save: 'LOJA2' became 'LOJA3'.
            Assert.Equal("select 'LOJA3' as 'Store_Code', I.ItemID as ItemID from Item I", (string)Stores()[1]["QuerySQL"]);

            sample.Execute("DELETE FROM ConfGeneric");
            // Without the row, saving writes only the store on the page.
            events.RaiseOnSave(null);
            Assert.Equal("2", (string)Stores().Single()["StoreID"]);
        }
    }
}
