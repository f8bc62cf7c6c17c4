/*
 * Ties label tag codes to the sales document being edited. HeaderEvents_OnNew resets the state,
 * and HeaderEvents_OnValidating builds a BSOItemTransaction over the validated document.
 * HeaderEvents_OnMenuItem first offers each menu id to ApplyTag, which checks the code against
 * LabelStore, gets a line from the SmartTOOLS utilities, adds it and records it in _pendingCodes.
 * Removed lines and aborted documents drop their entries, and HeaderEvents_OnSave marks the
 * remaining tags used and empties the list. Menu ids that are not tags go to FuncPOS and then open
 * their label form.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using S50cBL22;
using S50cBO22;
using S50cSys22;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Utilities;
using BravaVan.Sage50c.Forms;
using System.Collections.Generic;
using BravaVan.Sage50c.Forms.Comm;
using BravaVan.Sage50c;
using ExtendedPropertyList = S50cSys22.ExtendedPropertyList;

namespace SmartPay.Sage50c.Handlers
{
    internal class TransactionHandler
    {
        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        private readonly TransactionID _TransactionID = new TransactionIDClass();
        /// <summary>
        /// Holds the tags applied to the current document but not yet marked used. There is one
        /// entry per added line, keyed by the line's ids.
        /// </summary>
        private readonly List<PendingCode> _pendingCodes = new List<PendingCode>();

        /// <summary>
        /// HeaderEvents_OnNew sets this field. ApplyTag reads its warehouse and tax mode, and falls
        /// back to defaults while it is null.
        /// </summary>
        private ItemTransaction _transaction;
        /// <summary>
        /// HeaderEvents_OnValidating creates this manager. While it is null, ApplyTag refuses every
        /// code and menu ids go straight to FuncPOS and the forms.
        /// </summary>
        private BSOItemTransaction _transactionManager;
        private ExtenderEvents headerEvents;

        // Identificadores de menus POS
        const string POSFunctionID_BRAVAVAN = "BRAVAVAN";
        /// <summary>
        /// These ids must stay equal to the ones SystemHandler registers, because the host passes
        /// the same strings back as menu ids.
        /// </summary>
        const string POSFunctionID_UPDATELABEL = "UPDATELABEL";
        const string POSFunctionID_BRAVAVANFULL = "BRAVAVAN.FULL";
        const string POSFunctionID_ACTIONSLABEL = "ACTIONSLABEL";
        const string POSFunctionID_ASSIGN = "ASSIGNLABEL";
        const string POSFunctionID_UNASSIGN = "UNASSIGNLABEL";
        const string POSFunctionID_BLINK = "BLINKLABEL";
        const string POSFunctionID_PRINT = "BRAVAVAN.PRINT";

        public TransactionHandler(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        public void SetHeaderEventsHandler(ExtenderEvents e)
        {
            headerEvents = e;
            headerEvents.OnNew += HeaderEvents_OnNew;
            headerEvents.OnSave += HeaderEvents_OnSave;
            headerEvents.OnValidating += HeaderEvents_OnValidating;
            headerEvents.OnMenuItem += HeaderEvents_OnMenuItem;
        }

        private void HeaderEvents_OnNew(object Sender, ExtenderEventArgs e)
        {
            // The new document replaces the previous one, and codes still pending from the old one
            // are dropped without being marked used.
            _transaction = (ItemTransaction)e.data;
            _pendingCodes.Clear();
        }

        private void HeaderEvents_OnSave(object sender, ExtenderEventArgs e)
        {
            try
            {
                // An exception from MarkUsed ends the loop. The finally block clears the list
                // either way, so no code carries over into the next document.
                foreach (PendingCode pending in _pendingCodes)
                {
                    BravaVan.Sage50c.Forms.LabelStore.MarkUsed(SmartApp, pending.Tag);
                }
            }
            catch
            {
                // Os consumos são guardados simplificadamente para não bloquear o documento.
            }
            finally
            {
                _pendingCodes.Clear();
            }
        }

        /// <summary>
        /// Sabemos que foi apagado, logo não precisámos mais deste registo.
        /// </summary>
        /// <param name="lineItemId"></param>
        /// <param name="lineItemSubId"></param>
        private void TransactionDetailRemoved(int lineItemId, int lineItemSubId)
        {
            // The loop walks backwards so RemoveAt does not shift entries it has not yet visited.
            // It removes every entry for the line, not just the first.
            for (int i = _pendingCodes.Count - 1; i >= 0; i--)
            {
                var pending = _pendingCodes[i];
                if (pending.LineItem == lineItemId && pending.LineItemSub == lineItemSubId)
                {
                    _pendingCodes.RemoveAt(i);
                }
            }
        }

        private void TransactionAbort(ref bool cancel)
        {
            // The list is cleared only when the abort goes ahead. If a handler has set cancel, the
            // document stays open and keeps its pending codes.
            if (!cancel)
            {
                _pendingCodes.Clear();
            }
        }

        private void HeaderEvents_OnValidating(object Sender, ExtenderEventArgs e)
        {
            try
            {
                // Success is set first, so an early return, including the one for deletion, still
                // leaves it true.
                e.result.SetPropertyIgnoreCase("Success", true);


                ExtendedPropertyList arguments = (ExtendedPropertyList)e.data;
                var ForDeletion = (bool)arguments.get_Value("ForDeletion");
                ItemTransaction itemTransaction = (ItemTransaction)arguments.get_Value("Data");

                S50cDL22.DSODocument docProvider = SmartApp.Engine.DSOCache.DocumentProvider;
                String transDocumentString = itemTransaction.TransDocument;
                String Employee = String.Empty;
                // The document lookup runs before the deletion check, so it also happens for
                // deletions. Employee is filled through the ref argument.
                docProvider.GetDocumentEx(transDocumentString, ref Employee);

                if (ForDeletion)
                {
                    return;
                }

                if (itemTransaction.TenderLineItem.Count < 0)
                {
                    return;
                }

                // A document that failed validation gets no transaction manager; one that passes gets
                // it, so markdown codes (ApplyTag) can add their lines.
                if (!(bool)e.result.GetPropertyIgnoreCase<ExtendedEventResult>("Success"))
                {
                    return;
                }
                else
                {
                    // Each validation builds a new manager over the transaction returned by
                    // TenderLineItemsUtility.Clean. Its detail-removed and abort events keep
                    // _pendingCodes in step with the document's lines.
                    _transactionManager = new BSOItemTransactionClass { Transaction = TenderLineItemsUtility.Clean(itemTransaction) };
                    _transactionManager.TransactionDetailRemoved += TransactionDetailRemoved;
                    _transactionManager.TransactionAbort += TransactionAbort;
                }
            }
            catch (Exception ex)
            {
                string inner = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                MessageBox.Show($"Error TransactionHandler.OnValidating: Message: {ex.Message}. InnerException: {inner}");
            }
        }

        private void HeaderEvents_OnMenuItem(object sender, S50cBL22.ExtenderEventArgs e)
        {
            try
            {
                var menuId = (string)e.data;

                // A true result means ApplyTag dealt with the id, either by adding the line or by
                // showing why the code was refused, so nothing else runs.
                if (ApplyTag(menuId, e))
                {
                    return;
                }

                // Outras menu items
                new FuncPOS(SmartApp).OnFuncPOS(menuId);

                // A null id becomes empty before ToUpper, so it matches no case. FuncPOS has
                // already run for every id that is not a tag.
                switch ((menuId ?? string.Empty).ToUpper())
                {
                    case POSFunctionID_PRINT:
                    case "BRAVAVAN.IMPRESSAO":
                    case "IMPRESSAO":
                        LabelsForm.ShowPrintDialog(SmartApp);
                        break;
                    // Most forms here are modal and disposed after closing. BRAVAVAN.FULL never
                    // shows its FormComm; it only calls Refresh_Store(true).
                    case POSFunctionID_ACTIONSLABEL:
                        var formAccoesEtiquetas = new FormActions(null, SmartApp);
                        formAccoesEtiquetas.ShowDialog();
                        formAccoesEtiquetas.Dispose();
                        break;
                    case POSFunctionID_BRAVAVAN:
                    case POSFunctionID_UPDATELABEL:
                        var formUpdateLabels = new BravaVan.Service.FormComm(null, SmartApp, true);
                        formUpdateLabels.ShowDialog();
                        break;
                    case POSFunctionID_BRAVAVANFULL:
                        var formUpdateAllLabels = new BravaVan.Service.FormComm(null, SmartApp, true);
                        formUpdateAllLabels.Refresh_Store(true);
                        break;
                    case POSFunctionID_ASSIGN:
                        var formAssign = new FormAssignLabel(SmartApp, null);
                        formAssign.ShowDialog();
                        formAssign.Dispose();
                        break;
                    case POSFunctionID_UNASSIGN:
                            var formUnAssign = new FormUnassignLabel(SmartApp, null);
                            formUnAssign.ShowDialog();
                            formUnAssign.Dispose();
                            break;
                    case POSFunctionID_BLINK:
                            var formBlink = new FormBlinkLabel(SmartApp, null);
                            formBlink.ShowDialog();
                            formBlink.Dispose();
                            break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocorreu um erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the menu id was a tag code and has been dealt with. Returns false so
        /// the caller treats the id as an ordinary menu id.
        /// </summary>
        private bool ApplyTag(string menuId, S50cBL22.ExtenderEventArgs e)
        {
            if (_transactionManager == null || string.IsNullOrWhiteSpace(menuId))
            {
                return false;
            }

            string requestedMenu = menuId.Trim();
            string explicitItem = string.Empty;
            // Example: "#AB12-ART7" splits into the tag "#AB12" and the item "ART7". "#AB12" on
            // its own does not match and is kept whole as the tag.
            var itemTagMatch = Regex.Match(requestedMenu, @"^(#\w+)-(\w+)$");
            if (itemTagMatch.Success)
            {
                requestedMenu = itemTagMatch.Groups[1].Value;
                explicitItem = itemTagMatch.Groups[2].Value;
            }

            if (!LabelStore.IsTag(SmartApp, requestedMenu))
            {
                return false;
            }

            // The item code sent with the event wins, and the one embedded in the menu id is only
            // a fallback. With neither, the code is not applied.
            string itemCode = e.ExtraData == null ? string.Empty : Convert.ToString(e.ExtraData);
            if (string.IsNullOrWhiteSpace(itemCode))
            {
                itemCode = explicitItem;
            }

            if (string.IsNullOrWhiteSpace(itemCode))
            {
                return false;
            }

            string boundItem = LabelStore.BoundItem(SmartApp, requestedMenu);
            // A tag bound to one item works only for that item, compared without case. Example: a
            // tag bound to "ART7" accepts "art7" but refuses "ART8".
            if (!string.IsNullOrEmpty(boundItem) && !string.Equals(boundItem, itemCode, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show("Este código não é válido para este artigo.", BravaVan.Sage50c.Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }

            var boundUntil = LabelStore.BoundUntil(SmartApp, requestedMenu);
            // Only dates are compared, so a tag bound until today still works today and is refused
            // from tomorrow.
            if (boundUntil != null && boundUntil.Value.Date < DateTime.Today)
            {
                MessageBox.Show("Este código expirou em " + boundUntil.Value.ToString("dd/MM/yyyy") + ".", BravaVan.Sage50c.Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }

            // These defaults apply while HeaderEvents_OnNew has not run: warehouse 0, prices with
            // tax included, and one unit.
            short sageWarehouse = 0;
            bool sageTaxIncluded = true;
            double sageQuantity = 1;
            if (_transaction != null)
            {
                sageWarehouse = _transaction.DefaultWarehouse;
                sageTaxIncluded = _transaction.TransactionTaxIncluded;
            }

            double nextLineNumber = _transactionManager.Transaction == null
                ? 1
                : _transactionManager.Transaction.Details.Count + 1;
            string errorMessage;

            var specializedUtilities = new SmartFramework.Sage50c.Apps.SmartTOOLS.Utilities(SmartApp);
            SmartFramework.Core.Models.TagResponse detailResult =
                specializedUtilities.GetAssociateTag(requestedMenu, itemCode, out errorMessage, nextLineNumber, sageWarehouse, sageTaxIncluded, sageQuantity);

            // An error message means the tag was recognised but refused, so the id counts as
            // handled. A null or failed response without a message lets the caller go on as for an
            // ordinary menu id.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage, BravaVan.Sage50c.Extender.MsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }

            if (detailResult == null || !detailResult.Success || detailResult.TagItemDetail == null)
            {
                return false;
            }

            // The line is calculated before it is added, so it enters the document with its values
            // already computed.
            _transactionManager.BSOItemTransactionDetail.Calculate(detailResult.TagItemDetail, false);
            _transactionManager.AddDetail(detailResult.TagItemDetail);

            // The line ids are kept so that TransactionDetailRemoved can drop this entry if the
            // line is deleted before the document is saved.
            _pendingCodes.Add(new PendingCode
            {
                Tag = requestedMenu,
                LineItem = (int)detailResult.TagItemDetail.LineItemID,
                LineItemSub = (int)detailResult.TagItemDetail.LineItemSubID
            });

            return true;
        }

        private sealed class PendingCode
        {
            public string Tag;
            public int LineItem;
            public int LineItemSub;
        }
    }
}
