using BravaVan.Core.Helpers;
using BravaVan.Core.Providers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static SmartFramework.Sage50c.SmartApp;

namespace BravaVan.Tests
{
    public class CoreTests : IDisposable
    {
        private readonly SolumServer.LabelServer server;
        private readonly string root;
        private readonly SolusSaaS saas;

        public CoreTests()
        {
            (server, root) = Servers.StartLabelServer();
            saas = Provider("admin");
        }

        public void Dispose() => server.Stop();

        private SolusSaaS Provider(string password) =>
            new SolusSaaS(root + "/common/api/v2/token", root + "/common/api/v2/common/articles", "admin", password);

        private Task<string> SendTwo() => saas.SendAllItems("JLD", "LOJA1",
            "[{\"articleId\":\"A1\",\"articleName\":\"Maçã\",\"data\":{\"SALE_PRICE\":\"1.5\"}},{\"articleId\":\"A2\",\"articleName\":\"Pera\",\"data\":{}}]");

        [Fact]
        public async Task Login_GivesTokenOrRefusal()
        {
            var (token, code) = await saas.GetToken();
            Assert.Equal("200", code);
            Assert.NotEqual("ERROR", token);

            Assert.Equal(("ERROR", "401"), await Provider("errada").GetToken());
        }

        [Fact]
        public async Task SendNewItem_SendsMappedFieldsUnderSku()
        {
            dynamic article = new ExpandoObject();
            article.ITEM_ID = "A1";
            article.SKU = "SKU1";
            article.ITEM_NAME = "Maçã";
            article.SALE_PRICE = "1.50";

            string answer = await saas.SendNewItem("JLD", "LOJA1", article);

            Assert.Contains("\"responseCode\":\"200\"", answer);
            var sent = server.Articles["LOJA1"]["SKU1"];
            Assert.Equal("Maçã", (string)sent["articleName"]);
            Assert.Equal("1.50", (string)sent["data"]["SALE_PRICE"]);
        }

        [Fact]
        public async Task SendAllItems_KeepsEveryArticle_AndRefusalsCarryTheCallersPrefixes()
        {
            Assert.Contains("\"responseCode\":\"200\"", await SendTwo());
            Assert.Equal(2, server.Articles["LOJA1"].Count);

            Assert.StartsWith("Falha ao enviar o artigo: 400", await saas.SendAllItems("JLD", "OUTRA", "[]"));
            Assert.StartsWith("Falha ao enviar o artigo: 403", await saas.SendAllItems("XPTO", "LOJA1", "[]"));
            Assert.StartsWith("Falha ao obter o token: 401", await Provider("errada").SendAllItems("JLD", "LOJA1", "[]"));
            server.Stop();
            Assert.StartsWith("Falha ao obter o token", await saas.SendAllItems("JLD", "LOJA1", "[]"));
        }

        [Fact]
        public async Task Barcodes_OneAndBulk()
        {
            await SendTwo();
            Assert.Contains("\"responseCode\":\"200\"", await saas.UpdateArticleBarcodes("JLD", "LOJA1", "A1", new List<string> { "5601" }));
            Assert.Contains("\"responseCode\":\"200\"", await saas.UpdateArticleBarcodesBulk("JLD", new List<SolusSaaS.BarcodeMappingItem>
            {
                new SolusSaaS.BarcodeMappingItem { articleId = "A2", stationCode = "LOJA1", eans = new List<string> { "5602", "5603" } }
            }));
            Assert.Equal(new[] { "5601" }, server.Barcodes["LOJA1"]["A1"]);
            Assert.Equal(new[] { "5602", "5603" }, server.Barcodes["LOJA1"]["A2"]);

            Assert.StartsWith("Erro ao atualizar EANs: 400", await saas.UpdateArticleBarcodes("JLD", "LOJA1", "NAOEXISTE", new List<string> { "1" }));
        }

        [Fact]
        public async Task AssignBlinkInfoUnassign_FollowTheLabel()
        {
            await SendTwo();
            Assert.Contains("\"responseCode\":\"200\"", await saas.AssignLabel("JLD", "LOJA1", "{\"assignList\":[{\"labelCode\":\"L1\",\"articleIdList\":[\"A1\"]}]}"));
            Assert.Equal(new[] { "A1" }, server.Links["LOJA1"]["L1"]);

            Assert.Contains("\"responseCode\":\"200\"", await saas.BlinkLabel("JLD", "LOJA1", "[{\"labelCode\":\"L1\",\"color\":\"RED\",\"duration\":\"10s\"}]"));
            Assert.Equal("RED", (string)server.LedRequests[0]["color"]);

            var label = await saas.GetLabelInfo("JLD", "LOJA1", "L1");
            Assert.Equal("L1", label.LabelCode);
            Assert.Equal("Maçã", label.ArticleList[0].ArticleName);

            Assert.Contains("\"responseCode\":\"200\"", await saas.UnassignlLabel("JLD", "LOJA1", "L1"));
            Assert.Empty(server.Links["LOJA1"]);

            // Refusals come back as the supplier's own answer.
            Assert.Contains("\"responseCode\":\"400\"", await saas.UnassignlLabel("JLD", "LOJA1", "L1"));
            Assert.Contains("\"responseCode\":\"400\"", await saas.BlinkLabel("JLD", "LOJA1", "[{\"labelCode\":\"L1\"}]"));
            Assert.Null(await saas.GetLabelInfo("JLD", "LOJA1", "L1"));
        }

        [Fact]
        public async Task Templates_FitTheLabelSize()
        {
            var templates = await saas.GetTemplates("JLD", "LOJA1", 400, 300);
            Assert.Equal("4.2 BWR", Assert.Single(templates).TypeName);
            Assert.Empty(await Provider("errada").GetTemplates("JLD", "LOJA1", 400, 300));
        }

        [Fact]
        public async Task ArticleFieldNames_ComeFromTheServer_OrThrow()
        {
            Assert.Equal(server.FieldNames, await saas.GetArticleFieldNames("JLD"));
            await Assert.ThrowsAsync<Exception>(() => saas.GetArticleFieldNames("XPTO"));
        }

        [Fact]
        public async Task EanMappingFile_IsWrittenFromTheStoresBarcodes()
        {
            await SendTwo();
            await saas.UpdateArticleBarcodes("JLD", "LOJA1", "A1", new List<string> { "5601" });
            var file = Path.GetTempFileName();
            File.Delete(file);

            await saas.GetEanMappingFile("JLD", "LOJA1", file);

            Assert.Contains("5601", File.ReadAllText(file));
            File.Delete(file);
            Assert.StartsWith("Erro: 400", await saas.GetEanMappingFile("JLD", "OUTRA", file));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task OnPrem_TestsTheServerAndSendsWithoutLogin()
        {
            var onPrem = new SolusOnPrem(root + "/dashboardWeb/common", "", "", "");
            Assert.Equal(("OK", "200"), await onPrem.GetToken());
            Assert.Contains("\"responseCode\":\"200\"", await onPrem.SendAllItems("JLD", "LOJA1", "[{\"articleId\":\"A9\"}]"));
            Assert.True(server.Articles["LOJA1"].ContainsKey("A9"));

            Assert.Equal("ERROR", (await new SolusOnPrem("http://127.0.0.1:1/dashboardWeb/common", "", "", "").GetToken()).resultCode);
        }

        [Fact]
        public void UpdateServiceConfigFile_StartsTheServiceWithItsConfig()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var service = Path.Combine(dir, "service.sh");
            File.WriteAllText(service, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + service).WaitForExit();

            new ExtensibilityHelper(new SmartFramework.Sage50c.SmartApp()).UpdateServiceConfigFile(SageProduct.Sage50c, "EMP1", "PC1", service);

            var args = Path.Combine(dir, "args.txt");
            for (int i = 0; i < 100 && !File.Exists(args); i++) Thread.Sleep(100);
            Assert.Equal("-spSageVersion:Sage50c,SageCompanyID:EMP1,MachineID:PC1,CloseAppOnConfigRun:true", File.ReadAllText(args).Trim());
        }
    }
}
