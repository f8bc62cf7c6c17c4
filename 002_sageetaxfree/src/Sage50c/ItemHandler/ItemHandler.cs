/*
 * Hooks the host's item-window extender events to add a menu, track the ID of the item currently
 * loaded, check the short description before a save, and push the item to a store after a save.
 * SetEventHandler must be called with the host's ExtenderEvents before any handler can run. OnLoad
 * records the item's ID in ItemID, and the menu handlers pass that ID to the actions and logs
 * forms. OnNew, OnDelete and OnDispose reset it to empty. OnSave hands the saved item's ID to
 * StoreUtility.UpdateItemAsync.
 */
using S50cBL22;
using S50cBO22;
using S50cSys22;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Sage50c.Forms.Comm;
using BravaVan.Sage50c.Forms.Logs;
using BravaVan.Sage50c.Utilities;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Sage50c.ItemHandler
{
    class ItemHandler : IDisposable
    {
        /// <summary>
        /// Set by SetEventHandler and cleared by Dispose.
        /// </summary>
        ExtenderEvents myEvents;

        public ISmartApp SmartApp { get; set; }
        /// <summary>
        /// ID of the item currently open in the window. It is empty after a new, delete or dispose
        /// event, so a form opened from the menu at that point receives an empty ID.
        /// </summary>
        string ItemID = string.Empty;

        public ItemHandler(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Each subscription uses +=, so calling this twice with the same events object attaches
        /// every handler twice.
        /// </summary>
        public void SetEventHandler(ExtenderEvents e)
        {
            myEvents = e;
            myEvents.OnInitialize += myEvents_OnInitialize;
            myEvents.OnLoad += myEvents_OnLoad;
            myEvents.OnNew += myEvents_OnNew;
            myEvents.OnSave += myEvents_OnSave;
            myEvents.OnValidating += myEvents_OnValidating;
            myEvents.OnDelete += myEvents_OnDelete;
            myEvents.OnMenuItem += myEvents_OnMenuItem;
            myEvents.OnDispose += myEvents_OnDispose;
        }

        /// <summary>
        /// Adds the BravaVan menu to the item window.
        /// </summary>
        private void myEvents_OnInitialize(object Sender, ExtenderEventArgs e)
        {
            var menuItems = new ExtenderMenuItems();
            // The child keys added here are the exact strings myEvents_OnMenuItem compares
            // against, so renaming one means changing both places.
            var group = menuItems.Add("mniXItem", "BravaVan");
            group.GroupType = ExtenderGroupType.gMenuGroup;
            group.ChildItems.Add("itemActions", "Ações etiquetas");
            group.ChildItems.Add("mniXItem2", "Portal Solum");
            group.ChildItems.Add("mniXItem3", "Logs");

            var result = new ExtendedPropertyList();
            // The menu list is handed back through e.result under the "ExtenderMenuItems" key.
            result.set_Value("ExtenderMenuItems", menuItems);
            e.result.ResultData = result;
        }

        /// <summary>
        /// Because the handler is async void, control returns to the event's caller at the first
        /// incomplete await. The host's save therefore carries on before UpdateItemAsync finishes,
        /// and any error box appears afterwards.
        /// </summary>
        private async void myEvents_OnSave(object Sender, ExtenderEventArgs e)
        {
            var data = e.data as ExtendedPropertyList;
            var item = data.get_Value("Data") as Item;
            var isNew = (bool)data.get_Value("IsNew");

            var result = await new StoreUtility(SmartApp).UpdateItemAsync(item.ItemID.ToString());

            // A false result only shows an error message; nothing here undoes the save.
            if (!result)
            {
                MessageBox.Show("Erro ao gravar o artigo", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        private void myEvents_OnMenuItem(object Sender, ExtenderEventArgs e)
        {
            // Any key other than the three checked below falls through every test and does
            // nothing.
            var data = e.data as string;

            if (data == "itemActions")
            {
                FormActions frmActions = new FormActions(this.ItemID, this.SmartApp);
                // The form is shown modeless, so the item window stays usable while it is open. It
                // keeps the ID captured at this moment.
                frmActions.Show();

                return;
            }

            if (data == "mniXItem2")
            {
                Process.Start("https://eu.common.solumesl.com/Product/ProductInfo");
                return;
            }

            if (data == "mniXItem3")
            {
                var frmLog = new FormLogs(SmartApp, false, this.ItemID);
                // ShowDialog blocks until the logs form closes.
                frmLog.ShowDialog();
                return;
            }
        }

        private void myEvents_OnLoad(object Sender, ExtenderEventArgs e)
        {
            // This is a direct cast, so it throws InvalidCastException if e.data is not an Item.
            Item item = (Item)e.data;

            this.ItemID = item.ItemID;
        }

        private void myEvents_OnDispose()
        {
            ItemID = "";
        }

        private void myEvents_OnDelete(object Sender, ExtenderEventArgs e)
        {
            ItemID = "";
        }

        private void myEvents_OnNew(object Sender, ExtenderEventArgs e)
        {
            ItemID = "";
        }

        /// <summary>
        /// Blocks the save when the short description is null or empty (a deletion is not blocked);
        /// Success must be set on both paths because the host reads it.
        /// </summary>
        private void myEvents_OnValidating(object Sender, ExtenderEventArgs e)
        {
            var data = e.data as ExtendedPropertyList;
            var item = data.get_Value("Data") as Item;
            // Unboxing to bool throws if the "ForDeletion" entry is missing or is not a bool.
            var forDeletion = (bool)data.get_Value("ForDeletion");

            // The check short-circuits on forDeletion. For example, deleting an item with an empty
            // short description passes, while saving the same item is refused.
            if (!forDeletion && string.IsNullOrEmpty(item.ShortDescription))
            {
                e.result.ResultMessage = "P.f. preencha a descrição curta do artigo";
                e.result.SetPropertyIgnoreCase("Success", false);
                return;
            }

            e.result.SetPropertyIgnoreCase("Success", true);
        }

        public void Dispose()
        {
            myEvents = null;
        }
    }
}
