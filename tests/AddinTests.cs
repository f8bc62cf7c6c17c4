using BravaVan.Sage50c;
using BravaVan.Sage50c.Forms;
using BravaVan.Sage50c.Forms.Comm;
using BravaVan.Service;
using S50cBL22;
using S50cBO22;
using S50cSys22;
using Sage50c.ItemHandler;
using SmartFramework.Sage50c;
using SmartPay.Sage50c.Handlers;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BravaVan.Tests
{
    /// <summary>
    /// The add-in as Sage starts it. The stand-in framework refuses the licence, so the entity
    /// handlers are created and hooked here as the Extender would hook them behind it.
    /// </summary>
    public class AddinTests : AddinTest
    {

        /// <summary>
        /// Builds the property list the Extender events take, setting each pair in the order given.
        /// </summary>
        internal static ExtendedPropertyList List(params (string key, object value)[] values)
        {
            var list = new ExtendedPropertyList();
            foreach (var (key, value) in values) list.set_Value(key, value);
            return list;
        }

        /// <summary>
        /// Raises OnStartup with the six window and manager objects under the keys the add-in
        /// reads. Tests that open windows or read the ribbon must run this first.
        /// </summary>
        internal static ExtenderEventArgs Startup(ExtenderSystemEvents system) => system.RaiseOnStartup(List(
            ("ChildWindow", new ChildWindow()), ("WorkspaceWindow", new WorkspaceWindow()), ("DialogWindow", new DialogWindow()),
            ("UITransactionManager", new UITransaction()), ("UIMasterTableManager", new UIMasterTable()), ("UIMenuManager", new UIMenu())));

        /// <summary>
        /// A fresh event set with an ItemHandler hooked directly, because the refused licence
        /// leaves the Extender's own entity events unhooked.
        /// </summary>
        private ExtenderEvents ItemEvents()
        {
            var events = new ExtenderEvents();
            new ItemHandler(app).SetEventHandler(events);
            return events;
        }

        private ExtenderEvents TransactionEvents()
        {
            var events = new ExtenderEvents();
            new TransactionHandler(app).SetHeaderEventsHandler(events);
            return events;
        }

        /// <summary>
        /// An existing item (not new, not for deletion) with the given id and short description. An
        /// empty description hits the validation rule.
        /// </summary>
        private static ExtendedPropertyList Saving(string itemId, string shortDescription) =>
            List(("Data", new Item { ItemID = itemId, ShortDescription = shortDescription }), ("IsNew", false), ("ForDeletion", false));

        [UiFact]
        public void Start_RegistersPosFunctionsAndRibbon_RefusedLicenceHooksNoEntity()
        {
            var extender = new Extender();
            var system = new ExtenderSystemEvents();
            Assert.IsType<SystemHandler>(extender.SetExtenderSystemEventHandler(system));
            var item = new ExtenderEvents();
            extender.SetExtenderEventHandler("item", item);

            // The ribbon comes back in the startup result under "ExtenderMenuItems".
            var menu = (ExtenderMenuItems)Startup(system).result.ResultData.get_Value("ExtenderMenuItems");

            // The ribbon lists the ids the back office opens; the till gets all eight.
            Assert.Equal(new[] { "BRAVAVAN", "UPDATELABEL", "BRAVAVAN.PRINT" }, menu.Single().ChildItems.Select(c => c.Key));
            var ids = new[] { "BRAVAVAN", "BRAVAVAN.FULL", "UPDATELABEL", "ACTIONSLABEL", "ASSIGNLABEL", "UNASSIGNLABEL", "BLINKLABEL", "BRAVAVAN.PRINT" };
            Assert.Equal(ids, GlobalSettings.Current.SystemSettings.TillSession.Functions.Select(f => f.POSFunctionID));
            Assert.False(extender.ValidConfig);
            // Item events were registered but no handler is behind them, so even an empty short
            // description validates. Compare ItemWithoutShortDescription_CannotBeSaved, where a
            // handler is hooked.
            Assert.True(item.RaiseOnValidating(Saving("A001", "")).result.Success);
        }

        [UiFact]
        public void RibbonIds_OpenActionsAndPrintWindows()
        {
            var system = new ExtenderSystemEvents();
            new Extender().SetExtenderSystemEventHandler(system);
            Startup(system);

            system.RaiseOnMenuItem("UPDATELABEL");
            Assert.Single(Application.OpenForms.OfType<FormActions>());

            LabelsForm print = null;
            // Registered before the menu id is raised, so the window is captured as it opens.
            dialogs.On<LabelsForm>(f => print = f);
            // The print window is raised here through the IMPRESSAO id, not the BRAVAVAN.PRINT key
            // the ribbon lists.
            system.RaiseOnMenuItem("IMPRESSAO");
            Assert.NotNull(print);
        }

        [UiFact]
        public void ItemSaved_SendsItemAndEans_LogsAndRecordsPrice()
        {
            ItemEvents().RaiseOnSave(Saving("A001", "Arroz 1kg"));
            // The save finishes in the background. The test waits for the ExtraData row before it
            // checks the server, the sync log and the price.
            Dialogs.PumpUntil(() => sample.Rows("SELECT OtherValue FROM UX_SD_ExtraData WHERE EntityID = 'A001'").Count > 0);

            Assert.Equal("Arroz 1kg", (string)server.Articles["LOJA1"]["A001"]["articleName"]);
            Assert.Equal(2, server.Barcodes["LOJA1"]["A001"].Count);
            Assert.Equal("Comunicação de Item [A001 - Arroz 1kg]", sample.Rows("SELECT Value FROM UX_SD_SyncLogs WHERE EntityID = 'A001'").Single()[0]);
            Assert.Equal("1.29", sample.Rows("SELECT OtherValue FROM UX_SD_ExtraData WHERE EntityID = 'A001'").Single()[0]);
        }

        [UiFact]
        public void ItemSaved_RefusedBySupplier_ShowsError()
        {
            // A wrong password makes the token request fail with 401, so nothing reaches the
            // server and no price is recorded.
            server.Password = "outra";
            ItemEvents().RaiseOnSave(Saving("A001", "Arroz 1kg"));
            Dialogs.PumpUntil(() => dialogs.Texts.Count > 0);

            Assert.Equal("Erro ao gravar o artigo", dialogs.Texts.Single());
            Assert.Empty(sample.Rows("SELECT * FROM UX_SD_ExtraData"));
        }

        [UiFact]
        public void ItemWithoutShortDescription_CannotBeSaved()
        {
            var events = ItemEvents();
            var refused = events.RaiseOnValidating(Saving("A001", ""));
            Assert.False(refused.result.Success);
            Assert.Equal("P.f. preencha a descrição curta do artigo", refused.result.ResultMessage);
            Assert.True(events.RaiseOnValidating(Saving("A001", "Arroz")).result.Success);
        }

        [UiFact]
        public void ItemMenu_OnInitialize_ListsTheActionsPortalAndLogsEntries()
        {
            var menu = (ExtenderMenuItems)ItemEvents().RaiseOnInitialize().result.ResultData.get_Value("ExtenderMenuItems");
            Assert.Equal(new[] { "itemActions", "mniXItem2", "mniXItem3" }, menu.Single().ChildItems.Select(c => c.Key));
        }

        [UiFact]
        public void PosIds_ReachTheirWindows()
        {
            var events = TransactionEvents();
            foreach (var (id, type) in new[] { ("ACTIONSLABEL", typeof(FormActions)), ("BRAVAVAN", typeof(FormComm)), ("ASSIGNLABEL", typeof(FormAssignLabel)),
                ("UNASSIGNLABEL", typeof(FormUnassignLabel)), ("BLINKLABEL", typeof(FormBlinkLabel)), ("BRAVAVAN.PRINT", typeof(LabelsForm)) })
            {
                Form opened = null;
                // Each id gets its own callback and its own opened, so a window left from the
                // previous id cannot pass the type check.
                dialogs.On<Form>(f => opened = f);
                events.RaiseOnMenuItem(id);
                Assert.IsType(type, opened);
            }
        }
    }
}
