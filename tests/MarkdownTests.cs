using BravaVan.Sage50c.Forms;
using S50cBL22;
using S50cSys22;
using SmartFramework.Sage50c;
using SmartPay.Sage50c.Handlers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BravaVan.Tests
{
    /// <summary>
    /// Markdown labels (LabelsForm over LabelStore), POS markdown codes, report host data and the tax-free
    /// country table, on the SQLite stand-in: what runs is checked, and where SQL Server's dialect stops a job.
    /// </summary>
    public class MarkdownTests : AddinTest
    {

        private static string Refused(Action action) => Assert.ThrowsAny<Exception>(action).Message;

        /// <summary>
        /// Price lines load; the layouts (UX_SD_RepoItems) and the rules (EnsureTables' CREATE TABLE [dbo]...)
        /// are refused by SQLite, and so is Gravar; printing an unsaved rule and Repor without SQL Server's
        /// connection string are refused by LabelStore itself. Each refusal is the window's message.
        /// The rule is put in before the window shows: Mono's grid fails when a row is typed into it.
        /// </summary>
        [UiFact]
        public void LabelsWindow_LoadsPriceLines_ShowsTheDatabaseRefusals()
        {
            var window = new LabelsForm(app);
            var grid = Dialogs.Find<DataGridView>(window, "gridRules");
            var rules = (BindingList<LabelDef>)grid.DataSource;
            rules.Add(new LabelDef { Name = "Queima", Active = true, DiscountType = 1, Value = 10, PriceLineId = 1, Days = 7 });
            window.Show();
            Dialogs.PumpUntil(() => dialogs.Texts.Count >= 2, 5);
            var lines = (System.Collections.Generic.List<PriceLineOption>)((DataGridViewComboBoxColumn)grid.Columns["colPriceLine"]).DataSource;
            Assert.Equal("PVP 1", lines.Single().Caption);
            Assert.Equal(new[] { "SQLite error\r\nno such table: UX_SD_RepoItems", "SQLite error\r\nunknown database [dbo]" }, dialogs.Texts);
            Assert.Single(rules);

            dialogs.Texts.Clear();
            Dialogs.Find<Button>(window, "btSave").PerformClick();
            Dialogs.Find<TextBox>(window, "txtItem").Text = "A001";
            Dialogs.Find<Button>(window, "btPrint").PerformClick();
            Dialogs.Find<Button>(window, "btRestore").PerformClick();
            Assert.Equal(new[] { "SQLite error\r\nunknown database [dbo]", "Grave a regra antes de imprimir.",
                "A ligação à base de dados ainda não está pronta.", "SQLite error\r\nno such table: UX_SD_RepoItems" }, dialogs.Texts);
        }

        [UiFact]
        public void Issue_ChecksRuleAndItem_ThenSqliteRefuses_PrintRequestCarriesCodeAndItem()
        {
            Assert.Equal("Grave a regra antes de imprimir.", Refused(() => LabelStore.Issue(app, 0, "A001", DateTime.Today, 1)));
            Assert.Equal("Indique o artigo.", Refused(() => LabelStore.Issue(app, 3, "  ", DateTime.Today, 1)));
            Assert.Equal("SQLite error\r\nunknown database [dbo]", Refused(() => LabelStore.Issue(app, 3, "A001", DateTime.Today, 1)));

            var rule = new LabelDef { Id = 3, TagId = 7, LayoutType = "label", LayoutToUse = LabelStore.SampleLayoutId, PathToRequest = System.IO.Path.Combine(sample.Folder, "ReportCall"),
                PathToLayout = LabelStore.DefaultLayouts, Query = LabelStore.DefaultQuery };
            var file = LabelsForm.WriteRequest(rule, "#AB12C", "A001", new DateTime(2030, 5, 1), 2);

            Assert.Equal(System.IO.Path.Combine(rule.PathToRequest, "#AB12C.json"), file);
            var request = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
            Assert.Equal(new object[] { "#AB12C", "A001", 2L, "2030-05-01", "label", LabelStore.SampleLayoutId, LabelStore.DefaultQuery, "A001", "#AB12C-A001", "2030-05-01", 7L },
                new[] { "Tag", "ItemID", "Copies", "ValidUntil", "LayoutType", "LayoutID", "Query", "Parameters.ItemID", "Parameters.Barcode", "Parameters.ValidUntil", "Parameters.RuleID" }
                .Select(k => ((Newtonsoft.Json.Linq.JValue)request.SelectToken(k)).Value));
        }

        [UiFact]
        public void LayoutTypes_AndDiscountCaptions()
        {
            Assert.Equal(new[] { "card", "card", "list", "list", "label", "label" }, new[] { "Card list", "CRD", " lst ", "List", "lbl", null }.Select(LabelStore.NormalizeType));
            Assert.Equal(new[] { "ll/project/crd", "ll/project/lst", "ll/project/lbl" }, new[] { "card", "lst", "x" }.Select(LabelStore.RepoType));
            Assert.Equal(new[] { "Percentagem", "Valor", "Preço unitário", "Percentagem" }, new[] { 1, 2, 3, 0 }.Select(LabelStore.DiscountCaption));
            Assert.Equal(new[] { "%", "EUR", "PRC", "%" }, new[] { 1, 2, 3, 9 }.Select(LabelStore.DiscountBadge));
        }

        /// <summary>
        /// A validated sale gets its transaction manager (ApplyTag's precondition); a scanned "#TAG-ITEM" then
        /// stops at LabelStore.IsTag on SQLite and adds no line. GetAssociateTag, called as ApplyTag calls it,
        /// prices the line from the code's rule (its tag row, made here as SQL Server holds it) and the item.
        /// </summary>
        [UiFact]
        public void PosMarkdownCode_ValidatedSaleGetsManager_SqliteStopsAtIsTag_LineIsDiscounted()
        {
            var events = new ExtenderEvents();
            var handler = new TransactionHandler(app);
            handler.SetHeaderEventsHandler(events);
            var sale = new S50cBO22.ItemTransaction { TransDocument = "FS", TransactionTaxIncluded = true };
            events.RaiseOnNew(sale);
            var manager = typeof(TransactionHandler).GetField("_transactionManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(events.RaiseOnValidating(AddinTests.List(("Data", sale), ("ForDeletion", true))).result.Success);
            Assert.Null(manager.GetValue(handler));
            Assert.True(events.RaiseOnValidating(AddinTests.List(("Data", sale), ("ForDeletion", false))).result.Success);
            Assert.Same(sale, ((BSOItemTransaction)manager.GetValue(handler)).Transaction);

            sample.Execute("CREATE TABLE UX_SD_Tools_Header_Tag (id INTEGER PRIMARY KEY, idHeader INT, idType INT, idPriceLine INT, tag TEXT, value REAL)");
            sample.Execute("INSERT INTO UX_SD_Tools_Header_Tag (idHeader, idType, idPriceLine, tag, value) VALUES (3, 1, 1, '#AB12C', 10)");
            events.RaiseOnMenuItem("#AB12C-A001");
            events.RaiseOnSave(null);
            Assert.Empty(sale.Details);

            var tools = new SmartFramework.Sage50c.Apps.SmartTOOLS.Utilities(app);
            foreach (var (type, value, taxIncluded, price) in new[] { (1, 10.0, true, 1.16), (2, 0.3, true, 0.99), (3, 0.5, true, 0.5), (1, 10.0, false, 1.10) })
            {
                sample.Execute("UPDATE UX_SD_Tools_Header_Tag SET idType = @t, value = @v", ("@t", type), ("@v", value));
                var line = tools.GetAssociateTag("#AB12C", "A001", out var error, 1, 0, taxIncluded, 1);
                Assert.Null(error);
                Assert.Equal(("A001", price, 1), (line.TagItemDetail.ItemID, line.TagItemDetail.UnitPrice, line.TagItemDetail.LineItemID));
            }
        }

        [UiFact]
        public void ReportHostData_ServesLicenceCompanyAndCurrent_IgnoresOtherIds()
        {
            var settings = app.Engine.SystemSettings;
            settings.Company = "Empresa";
            settings.License = "Licença";
            foreach (var id in new[] { "CompanyInfo", "LicenseData", "CurrentUser" })
            {
                var output = new S50cUtil22.clsCollection();
                new ReportHostData(app.Engine).requestingHostData(id, 0, output);
                Assert.Equal(new object[] { settings, "Empresa", "Licença", "Licença" }, new[] { id, "Company", "License", "CurrentLicenseInfo" }.Select(output.item));
            }
            var none = new S50cUtil22.clsCollection();
            new ReportHostData(app.Engine).requestingHostData("Artigos", 0, none);
            Assert.Equal(0, none.Count);
        }

        [UiFact]
        public void CountryCodes_CreateStopsAtIf_UpdateMarksGbrEligible()
        {
            var codes = new sage_etaxfree.SQL.CountryCodes(app);
            Assert.Equal("SQLite error\r\nnear \"IF\": syntax error", Refused(codes.Create));

            sample.Execute("CREATE TABLE UXTaxFreeCountryCodes (ISO3 TEXT, NumCode INT, TaxFreeEligible INT); INSERT INTO UXTaxFreeCountryCodes VALUES ('GBR', 826, 0), ('AUT', 40, 0)");
            codes.Update();
            Assert.Equal(new[] { "GBR 1", "AUT 0" }, sample.Rows("SELECT ISO3 || ' ' || TaxFreeEligible FROM UXTaxFreeCountryCodes ORDER BY NumCode DESC").Select(r => (string)r[0]));
        }
    }
}
