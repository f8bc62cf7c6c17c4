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
    /// country table, on the SQLite stand-in: the rules checked before the SQL, and what SQLite runs.
    /// </summary>
    public class MarkdownTests : AddinTest
    {

        private static string Refused(Action action) => Assert.ThrowsAny<Exception>(action).Message;

        /// <summary>
        /// Price lines load; printing an unsaved rule and Repor without SQL Server's connection string
        /// are refused by LabelStore itself, each with the window's message. (SQLite refuses the layouts,
        /// the rules and Gravar, README.) The rule is put in before the window shows: Mono's grid fails
        /// when a row is typed into it.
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
            Assert.Single(rules);

            dialogs.Texts.Clear();
            Dialogs.Find<Button>(window, "btSave").PerformClick();
            Dialogs.Find<TextBox>(window, "txtItem").Text = "A001";
            Dialogs.Find<Button>(window, "btPrint").PerformClick();
            Dialogs.Find<Button>(window, "btRestore").PerformClick();
            Assert.Contains("Grave a regra antes de imprimir.", dialogs.Texts);
            Assert.Contains("A ligação à base de dados ainda não está pronta.", dialogs.Texts);
        }

        [UiFact]
        public void Issue_ChecksRuleAndItemBeforeTheDatabase_ThePrintRequestCarriesCodeAndItem()
        {
            Assert.Equal("Grave a regra antes de imprimir.", Refused(() => LabelStore.Issue(app, 0, "A001", DateTime.Today, 1)));
            Assert.Equal("Indique o artigo.", Refused(() => LabelStore.Issue(app, 3, "  ", DateTime.Today, 1)));

            var rule = new LabelDef { Id = 3, TagId = 7, LayoutType = "label", LayoutToUse = LabelStore.SampleLayoutId, PathToRequest = System.IO.Path.Combine(sample.Folder, "ReportCall"),
                PathToLayout = LabelStore.DefaultLayouts, Query = LabelStore.DefaultQuery };
            var file = LabelsForm.WriteRequest(rule, "#AB12C", "A001", new DateTime(2030, 5, 1), 2);

            Assert.Equal(System.IO.Path.Combine(rule.PathToRequest, "#AB12C.json"), file);
            var request = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
            Assert.Equal(new object[] { "#AB12C", "A001", 2L, "2030-05-01", "label", LabelStore.SampleLayoutId, LabelStore.DefaultQuery, "A001", "#AB12C-A001", "2030-05-01", 7L },
                new[] { "Tag", "ItemID", "Copies", "ValidUntil", "LayoutType", "LayoutID", "Query", "Parameters.ItemID", "Parameters.Barcode", "Parameters.ValidUntil", "Parameters.RuleID" }
                .Select(k => ((Newtonsoft.Json.Linq.JValue)request.SelectToken(k)).Value));
        }

        /// <summary>
        /// Rule dates come back from the database as dates, read as text in the invariant culture:
        /// a Portuguese machine reads them month-first too. A report query is one SELECT only.
        /// </summary>
        [UiFact]
        public void RuleDates_ReadMonthFirstOnAPortugueseMachine_ReportQueryIsOneSelect()
        {
            var toDate = typeof(LabelStore).GetMethod("ToDate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-PT");
            try
            {
                Assert.Equal(new DateTime(2024, 4, 3), toDate.Invoke(null, new object[] { new DateTime(2024, 4, 3, 10, 30, 0) }));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.True(SqlEval.IsSafeSelect(" select ItemID from Item; ", out _));
            Assert.False(SqlEval.IsSafeSelect("SELECT 1; DELETE FROM Item", out var reason));
            Assert.Equal("Só SELECT é permitido.", reason);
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
        /// A validated sale gets its transaction manager, which ApplyTag needs to add a markdown code's
        /// line; a sale being deleted does not.
        /// </summary>
        [UiFact]
        public void PosMarkdownCode_OnlyAValidatedSaleGetsTheTransactionManager_ThatApplyTagNeeds()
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
        public void TaxFree_CountryCodesUpdate_MarksTheUnitedKingdomEligible_ReprintAmountKeepsPence()
        {
            var codes = new sage_etaxfree.SQL.CountryCodes(app);
            sample.Execute("CREATE TABLE UXTaxFreeCountryCodes (ISO3 TEXT, NumCode INT, TaxFreeEligible INT); INSERT INTO UXTaxFreeCountryCodes VALUES ('GBR', 826, 0), ('AUT', 40, 0)");
            codes.Update();
            Assert.Equal(new[] { "GBR 1", "AUT 0" }, sample.Rows("SELECT ISO3 || ' ' || TaxFreeEligible FROM UXTaxFreeCountryCodes ORDER BY NumCode DESC").Select(r => (string)r[0]));
            // A reprint answers the gross total with its pence, as the request sends it.
            Assert.Equal(12.5, Newtonsoft.Json.JsonConvert.DeserializeObject<sage_etaxfree.Objects.GBRePrintResponse>("{\"TotalGrossAmount\":12.5}").TotalGrossAmount);
        }
    }
}
