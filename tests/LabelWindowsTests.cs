using BravaVan.Sage50c;
using BravaVan.Sage50c.Forms;
using BravaVan.Sage50c.Forms.Comm;
using BravaVan.Sage50c.Forms.Logs;
using BravaVan.Service;
using Newtonsoft.Json.Linq;
using S50cBL22;
using S50cBO22;
using S50cSys22;
using Sage50c.ItemHandler;
using SmartFramework.Sage50c;
using SmartPay.Sage50c.Handlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BravaVan.Tests
{
    /// <summary>
    /// The label-supplier windows doing their jobs on the sample company and the label server,
    /// opened from the handlers the Extender hooks behind the licence (the item window, the POS
    /// sale) and from the host's start (the back office's child window). "Portal Solum" opens a
    /// browser through Process.Start and is left out.
    /// </summary>
    public class LabelWindowsTests : AddinTest
    {
        /// <summary>
        /// The label server's success body; the label windows show the supplier's answer as they
        /// get it, so tests compare against it verbatim.
        /// </summary>
        private const string Ok = "{\"responseCode\":\"200\",\"responseMessage\":\"SUCCESS\"}";
        // Closes the message boxes a window shows while dialogs runs the test's action on it (a
        // WinForms timer does not tick inside its own handler).
        private readonly Dialogs boxes = new Dialogs();

        public override void Dispose()
        {
            boxes.Dispose();
            base.Dispose();
        }

        private static string Text(Form form, string name) => Dialogs.Find<Control>(form, name).Text;

        private List<string> Column(string sql) => sample.Rows(sql).Select(r => Convert.ToString(r[0])).ToList();

        /// <summary>
        /// A message may be caught by either watcher, depending on whether it opened inside the
        /// test's action, so both are searched.
        /// </summary>
        private IEnumerable<string> Texts => dialogs.Texts.Concat(boxes.Texts);

        private string Answer()
        {
            Dialogs.PumpUntil(() => Texts.Any());
            // Single: exactly one message by then; a second box fails the test instead of being
            // ignored.
            return Texts.Single();
        }

        /// <summary>
        /// The sale handlers read the module from the global settings, so this must be set before
        /// the menu item is raised.
        /// </summary>
        private void Module(ApplicationModuleType type) => GlobalSettings.Current.SystemSettings.Application.Module.ModuleType = type;

        private ExtenderEvents SaleEvents()
        {
            // A fresh events object per call: raising on it reaches only the handler hooked here.
            var events = new ExtenderEvents();
            new TransactionHandler(app).SetHeaderEventsHandler(events);
            return events;
        }

        /// <summary>The item window's BravaVan menu: "Ações etiquetas" for the loaded item (none: a new item).</summary>
        private FormActions ItemActions(string itemId)
        {
            var events = new ExtenderEvents();
            new ItemHandler(app).SetEventHandler(events);
            // Loading comes before the menu item so the window opens on that item; with null, no
            // item is loaded, as for a new one.
            if (itemId != null) events.RaiseOnLoad(new Item { ItemID = itemId });
            events.RaiseOnMenuItem("itemActions");
            // The window is still open when the menu call returns. Single fails if one from an
            // earlier call was left open.
            return Application.OpenForms.OfType<FormActions>().Single();
        }

        /// <summary>The back office as Sage starts it: the child window and managers handed over.</summary>
        private static void StartBackOffice()
        {
            var system = new ExtenderSystemEvents();
            new Extender().SetExtenderSystemEventHandler(system);
            AddinTests.Startup(system);
        }

        /// <summary>The till's "Actualizar etiquetas" (BRAVAVAN): prepare sets the window up, then Comunicar.</summary>
        private string Communicate(Action<FormComm> prepare, ApplicationModuleType module = ApplicationModuleType.amtPOSKey)
        {
            Module(module);
            // prepare runs before Comunicar is pressed, so its choices are what the send uses.
            dialogs.On<FormComm>(f => { prepare(f); Dialogs.Find<Button>(f, "buttonSave").PerformClick(); });
            SaleEvents().RaiseOnMenuItem("BRAVAVAN");
            var text = Answer();
            // The window shows again after the send; a later window would disable it, and Mono
            // closes no disabled window.
            Dialogs.PumpUntil(() => !Application.OpenForms.OfType<FormComm>().Any(f => f.Visible));
            return text;
        }

        /// <summary>The window the actions button opens, seen through look while it is open.</summary>
        private string Opens<T>(FormActions actions, string button, Func<T, string> look) where T : Form
        {
            string seen = null;
            // look must return non-null, or the wait below never ends before its timeout.
            dialogs.On<T>(f => seen = look(f));
            Click(actions, button)();
            Dialogs.PumpUntil(() => seen != null);
            return seen;
        }

        /// <summary>Types the label code (and item) in the label window open() brings up, presses its
        /// action and waits for the answer before the window is closed.</summary>
        private string LabelAction<T>(Action open, string label, string item = null) where T : FormLabelAction
        {
            // Cleared so that Answer's Single sees only this action's message when one test runs
            // several actions.
            dialogs.Texts.Clear();
            boxes.Texts.Clear();
            dialogs.On<T>(f =>
            {
                Dialogs.Find<TextBox>(f, "txtLabel").Text = label;
                if (item != null) Dialogs.Find<TextBox>(f, "txtItem").Text = item;
                Dialogs.Find<Button>(f, "btOK").PerformClick();
                // Pumping inside the handler keeps the window open until the message shows; Answer
                // below then finds it already there.
                Dialogs.PumpUntil(() => Texts.Any());
            });
            open();
            return Answer();
        }

        /// <summary>
        /// Returned as an Action so LabelAction can run it only after its window handler is
        /// registered.
        /// </summary>
        private Action Click(FormActions actions, string button) => () => Dialogs.Find<Button>(actions, button).PerformClick();

        [UiFact]
        public void Comunicar_AllItemsOfTheCheckedStores_InBatchesWithEansLogsAndPrices()
        {
            // A second active store, left unchecked in the window.
            var settings = JObject.Parse((string)sample.Rows("SELECT SettingValue FROM ConfGeneric")[0][0]);
            // A copy of store 1 keeps its provider, credentials and map; only the ID and code
            // differ.
            var second = (JObject)settings["Stores"][0].DeepClone();
            second["StoreID"] = "2";
            second["StoreCode"] = "LOJA2";
            ((JArray)settings["Stores"]).Add(second);
            sample.Execute("UPDATE ConfGeneric SET SettingValue = @v", ("@v", settings.ToString()));
            // LOJA2 exists at the label server too, so only the unchecked box keeps its items out.
            server.Stores.Add("LOJA2");

            // Row 1 is the second store; row 0 (LOJA1) stays checked.
            var text = Communicate(f => Dialogs.Find<DataGridView>(f, "gridStores").Rows[1].Cells["checkBoxColumn"].Value = false);

            Assert.Equal("3 Artigos atualizados com sucesso!", text);
            Assert.Equal(new[] { "LOJA1" }, server.Articles.Keys);
            Assert.Equal(new[] { "A001", "A002", "A003" }, server.Articles["LOJA1"].Keys.OrderBy(k => k));
            Assert.Equal("Azeite 75cl", (string)server.Articles["LOJA1"]["A002"]["articleName"]);
            Assert.Equal("7.99", (string)server.Articles["LOJA1"]["A002"]["data"]["SALE_PRICE"]);
            Assert.Equal(new[] { "5601234000011", "5601234000012" }, server.Barcodes["LOJA1"]["A001"].OrderBy(e => e));
            Assert.Equal(new[] { "5601234000035" }, server.Barcodes["LOJA1"]["A003"]);
            // NumberItemsBatch is 2: a sync log per batch, a price record per item.
            Assert.Equal(new[] { "Comunicação de todos os items -  Nº artigos com sucesso: 2.", "Comunicação de todos os items -  Nº artigos com sucesso: 1." },
                Column("SELECT Value FROM UX_SD_SyncLogs WHERE EntityID = 'ALL' AND Key2 = '1' ORDER BY ID"));
            // Ordered by item id: A001 1.29, A002 7.99, A003 3.49.
            Assert.Equal(new[] { "1.29", "7.99", "3.49" }, Column("SELECT OtherValue FROM UX_SD_ExtraData WHERE Key1 = 'PRICE' AND Key2 = '1' ORDER BY EntityID"));
        }

        [UiFact]
        public void Comunicar_OneTypedItem_SendsItWithItsEans()
        {
            // The item's earlier price record is updated, not doubled.
            sample.Execute("INSERT INTO UX_SD_ExtraData (Key1, Key2, EntityID, Entity, OtherValue) VALUES ('PRICE', '1', 'A002', 'Item', '6.50')");
            string description = null;
            var text = Communicate(f =>
            {
                // Index 2 is the single-item send; index 1 is "Alterações".
                Dialogs.Find<ComboBox>(f, "cbType").SelectedIndex = 2;
                Dialogs.Find<TextBox>(f, "txtItemID").Text = "A002";
                // The description is filled as the ID is typed, before Comunicar runs.
                description = Text(f, "txtItemDescription");
            });

            Assert.Equal("Artigo actulaizado com sucesso!", text);
            Assert.Equal("Azeite 75cl", description);
            Assert.Equal(new[] { "A002" }, server.Articles["LOJA1"].Keys);
            Assert.Equal("Azeite 75cl", (string)server.Articles["LOJA1"]["A002"]["articleName"]);
            Assert.Equal(new[] { "5601234000028" }, server.Barcodes["LOJA1"]["A002"]);
            Assert.Equal(new[] { "Comunicação de Item [A002 - Azeite 75cl]" }, Column("SELECT Value FROM UX_SD_SyncLogs WHERE EntityID = 'A002'"));
            // The only price row left is A002's, now 7.99.
            Assert.Equal(new[] { "7.99" }, Column("SELECT OtherValue FROM UX_SD_ExtraData"));
        }

        [UiFact]
        public void Comunicar_ItemPickedWithTheSearch_OnTheTouchTill()
        {
            Module(ApplicationModuleType.amtPOSTouch);
            // The stubbed search answers A003, as if the user had picked it.
            GlobalSettings.Current.QuickSearchAnswer = "A003";
            string picked = null;
            dialogs.On<FormComm>(f =>
            {
                Dialogs.Find<ComboBox>(f, "cbType").SelectedIndex = 2;
                Dialogs.Find<Button>(f, "btSearch2").PerformClick();
                picked = Text(f, "txtItemID2") + " " + Text(f, "txtItemDescription2");
            });
            SaleEvents().RaiseOnMenuItem("BRAVAVAN");

            Assert.Equal("A003 Café 250g", picked);
        }

        [UiFact]
        public void Comunicar_Alteracoes_QueryFails_ShowsTheErrorAndSendsNothing()
        {
            // "Alterações" appends SQL Server's change filter, which the SQLite stand-in refuses (README).
            var text = Communicate(f => Dialogs.Find<ComboBox>(f, "cbType").SelectedIndex = 1);

            Assert.Equal("Erro ao actualizar artigos!", text);
            // A failed query sends nothing and writes no log and no price record.
            Assert.Empty(server.Articles);
            Assert.Empty(sample.Rows("SELECT * FROM UX_SD_SyncLogs"));
            Assert.Empty(sample.Rows("SELECT * FROM UX_SD_ExtraData"));
        }

        [UiFact]
        public void Comunicar_ItemIdWithNoItem_FindsNoDescription_AndSendsTheWholeStore()
        {
            string description = null;
            var text = Communicate(f =>
            {
                Dialogs.Find<ComboBox>(f, "cbType").SelectedIndex = 2;
                Dialogs.Find<TextBox>(f, "txtItemID").Text = "Z999";
                description = Text(f, "txtItemDescription");
            });

            // Without a description the single-item path is not taken: the store's query runs as for "Tudo".
            Assert.Equal("", description);
            Assert.Equal("3 Artigos atualizados com sucesso!", text);
            Assert.Equal(3, server.Articles["LOJA1"].Count);
        }

        [UiFact]
        public void Comunicar_NoStoreChecked_TheHiddenWindowComesBack()
        {
            Module(ApplicationModuleType.amtPOSKey);
            bool? visible = null;
            dialogs.On<FormComm>(f =>
            {
                Dialogs.Find<DataGridView>(f, "gridStores").Rows[0].Cells["checkBoxColumn"].Value = false;
                Dialogs.Find<Button>(f, "buttonSave").PerformClick();
                // Read right after the click: with no store checked the window is visible again
                // and nothing is sent.
                visible = f.Visible;
                f.Close();
            });
            SaleEvents().RaiseOnMenuItem("BRAVAVAN");

            Assert.True(visible);
            Assert.Empty(server.Articles);
        }

        /// <summary>
        /// The store's map sends the barcode as SKU and maps no price: both sends still record a
        /// price per item, keyed by the item id that the change filter joins on.
        /// </summary>
        [UiFact]
        public void PriceRecords_KeyedByItem_WithoutAMappedPrice_AllItemsAndTypedItem()
        {
            sample.Execute("UPDATE ConfGeneric SET SettingValue = replace(replace(SettingValue, '\"SKU\",\"Value\":\"ItemID\"', '\"SKU\",\"Value\":\"CodigoBarras\"'), '\"SALE_PRICE\",\"Value\":\"PrecoVendaCIVA\"', '\"SALE_PRICE\",\"Value\":\"\"')");
            var records = "SELECT EntityID FROM UX_SD_ExtraData ORDER BY EntityID";

            Assert.Equal("3 Artigos atualizados com sucesso!", Communicate(f => { }));
            // 5601234000028 is A002's barcode, sent as the SKU.
            Assert.Contains("5601234000028", server.Articles["LOJA1"].Keys);
            // The records still carry the item ids, not the SKU.
            Assert.Equal(new[] { "A001", "A002", "A003" }, Column(records));

            // Records and messages are cleared so the second send is checked on its own.
            sample.Execute("DELETE FROM UX_SD_ExtraData");
            dialogs.Texts.Clear();
            boxes.Texts.Clear();
            Assert.Equal("Artigo actulaizado com sucesso!", Communicate(f =>
            {
                Dialogs.Find<ComboBox>(f, "cbType").SelectedIndex = 2;
                Dialogs.Find<TextBox>(f, "txtItemID").Text = "A002";
            }));
            Assert.Equal(new[] { "A002" }, Column(records));
        }

        [UiFact]
        public void BackOffice_ChildWindow_MenuOptions()
        {
            // The item window's "btComm" opens Sage's child window, which needs the start-up
            // hand-over first.
            StartBackOffice();
            Dialogs.Find<Button>(ItemActions("A002"), "btComm").PerformClick();

            // Sage's window: the caption, FormComm inside it and its menu items as a tool strip.
            var window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Actualizar Etiquetas Eletrónicas");
            var comm = window.Controls.OfType<FormComm>().Single();
            var strip = window.Controls.OfType<ToolStrip>().Single();
            Assert.Equal(new[] { "Comunicar", "Cancelar", "Opções" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            // Items[2] is "Opções", a drop-down holding the options.
            var options = ((ToolStripDropDownButton)strip.Items[2]).DropDownItems;
            Assert.Equal(new[] { "Artigos", "Portal Solum", "Logs" }, options.Cast<ToolStripItem>().Select(i => i.Text));
            // The item loaded in the item window is carried into FormComm.
            Assert.Equal("A002", Text(comm, "txtItemID"));

            options[0].PerformClick();
            Assert.Equal(new[] { "A002" }, ((UIMasterTable)SystemHandler.GeneralUIMasterTable).ShownItems);

            // Comunicar on the strip sends the one typed item, as the window's own button does.
            strip.Items[0].PerformClick();
            Assert.Equal("Artigo actulaizado com sucesso!", Answer());
            Assert.Equal(new[] { "A002" }, server.Articles["LOJA1"].Keys);
            Assert.Equal(new[] { "7.99" }, Column("SELECT OtherValue FROM UX_SD_ExtraData"));

            string logs = null;
            dialogs.On<FormLogs>(f => logs = f.Text + ": " + Dialogs.Find<DataGridView>(f, "gridLogs").Rows.Count);
            options[2].PerformClick();
            Dialogs.PumpUntil(() => logs != null);
            // One row: the send just made wrote the only log.
            Assert.Equal("Logs: 1", logs);

            // Cancelar disposes FormComm but only hides the host window.
            strip.Items[1].PerformClick();
            Assert.True(comm.IsDisposed);
            Assert.False(window.Visible);
        }

        [UiFact]
        public void FullUpdate_WorkstationStore_SendsPricesAndRecordsThem()
        {
            // The full update opens no window: it sends the workstation's store straight away.
            SaleEvents().RaiseOnMenuItem("BRAVAVAN.FULL");

            Assert.Equal("Artigos atualizados com sucesso!", Answer());
            Assert.Equal("7.99", (string)server.Articles["LOJA1"]["A002"]["articlePrice"]);
            Assert.Equal("Café 250g", (string)server.Articles["LOJA1"]["A003"]["articleName"]);
            // A single log for the whole update, against a price record per item.
            Assert.Equal(new[] { "Update All Items" }, Column("SELECT Value FROM UX_SD_SyncLogs WHERE Key1 = 'PRICE' AND Key2 = '1'"));
            Assert.Equal(new[] { "1.29", "7.99", "3.49" }, Column("SELECT OtherValue FROM UX_SD_ExtraData WHERE Key2 = '1' ORDER BY EntityID"));
        }

        [UiFact]
        public void FullUpdate_CompanyWithoutBravaVanSettings_ShowsItsMessage()
        {
            // Removes the BravaVan settings row, so no store configuration is found.
            sample.Execute("DELETE FROM ConfGeneric");

            SaleEvents().RaiseOnMenuItem("BRAVAVAN.FULL");

            Assert.Equal("Configuração de loja não encontrada!\nContacte o Administrador.", Answer());
            Assert.Empty(server.Articles);
        }

        [UiFact]
        public void LabelWindows_LinkBlinkUnlink_AtTheLabelServer()
        {
            // The article must already exist at the server for the link to be accepted; an unknown
            // one is refused.
            server.Articles["LOJA1"] = new Dictionary<string, JObject> { ["A001"] = new JObject { ["articleName"] = "Arroz 1kg" } };
            var actions = ItemActions("A001");

            Assert.Equal(Ok, LabelAction<FormAssignLabel>(Click(actions, "btAssign"), "L1"));
            Assert.Equal(new[] { "A001" }, server.Links["LOJA1"]["L1"]);

            Assert.Equal(Ok, LabelAction<FormBlinkLabel>(Click(actions, "btBlink"), "L1"));
            // The blink window asks for red for 10 seconds.
            Assert.Equal(new[] { "L1 RED 10s" }, server.LedRequests.Select(l => $"{l["labelCode"]} {l["color"]} {l["duration"]}"));

            Assert.Equal(Ok, LabelAction<FormUnassignLabel>(Click(actions, "btUnassign"), "L1"));
            Assert.Empty(server.Links["LOJA1"]);

            // The label no longer linked, the supplier refuses the LED request: its answer is shown.
            Assert.Equal("{\"responseCode\":\"400\",\"responseMessage\":\"Label not linked\"}", LabelAction<FormBlinkLabel>(Click(actions, "btBlink"), "L1"));
            // The refused request is not counted at the server.
            Assert.Single(server.LedRequests);
            // Every action is logged, the refused blink too.
            Assert.Equal(new[] { "ASSIGN", "BLINK", "UNASSIGN", "BLINK" }, Column("SELECT Key1 FROM UX_SD_SyncLogs WHERE EntityID = 'A001' ORDER BY ID"));
        }

        [UiFact]
        public void AssignLabel_Refused_ShowsTheSuppliersAnswer()
        {
            Assert.Equal("{\"responseCode\":\"400\",\"responseMessage\":\"Article not found\"}",
                LabelAction<FormAssignLabel>(() => SaleEvents().RaiseOnMenuItem("ASSIGNLABEL"), "L1", "A009"));
            Assert.Empty(server.Links);
            // A refused link is still logged against the typed item.
            Assert.Equal(new[] { "A009" }, Column("SELECT EntityID FROM UX_SD_SyncLogs WHERE Key1 = 'ASSIGN'"));

            server.Password = "outra";
            // A wrong password at the server fails the token request; its status is shown.
            Assert.Equal("Falha ao obter o token: 401", LabelAction<FormUnassignLabel>(() => SaleEvents().RaiseOnMenuItem("UNASSIGNLABEL"), "L1"));
        }

        [UiFact]
        public void LabelWindows_EmptyLabelCode_IsRefused()
        {
            // A blank code counts as empty: refused before any request or log.
            Assert.Equal("Indique o código da etiqueta.", LabelAction<FormAssignLabel>(() => SaleEvents().RaiseOnMenuItem("ASSIGNLABEL"), " ", "A001"));
            Assert.Empty(server.Links);
            Assert.Empty(server.LedRequests);
            Assert.Empty(sample.Rows("SELECT * FROM UX_SD_SyncLogs"));
        }

        [UiFact]
        public void Logs_AllOfThem_AndOneItems_NewestFirst()
        {
            sample.Execute("INSERT INTO UX_SD_SyncLogs (Entity, EntityID, Key1, Key2, Value, DtAlt) VALUES " +
                "('Item', 'A001', 'PRICE', '1', 'primeiro', '2024-01-10 10:00:00'), ('Item', 'A002', 'PRICE', '1', 'segundo', '2024-01-11 10:00:00'), " +
                "('Item', 'A001', 'ASSIGN', '1', 'terceiro', '2024-01-12 10:00:00')");
            // Each window's caption and the Value column of its rows, in display order.
            Func<FormLogs, string> values = f => f.Text + ": " + string.Join(", ", Dialogs.Find<DataGridView>(f, "gridLogs").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Value"].Value));

            // A new item (no ID yet): every log.
            Assert.Equal("Logs: terceiro, segundo, primeiro", Opens(ItemActions(null), "btLogs", values));

            string item = null;
            // Registered before the menu item is raised, since the window shows during that call.
            dialogs.On<FormLogs>(f => item = values(f));
            var events = new ExtenderEvents();
            new ItemHandler(app).SetEventHandler(events);
            events.RaiseOnLoad(new Item { ItemID = "A001" });
            events.RaiseOnMenuItem("mniXItem3");
            // Only A001's logs, newest first, with the item in the caption.
            Assert.Equal("Logs - Artigo A001: terceiro, primeiro", item);
        }
    }
}
