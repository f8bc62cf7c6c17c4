using BravaVan.Core.Helpers;
using BravaVan.Core.Providers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static SmartFramework.Sage50c.SmartApp;

namespace BravaVan.Tests
{
    /// <summary>
    /// Each test starts its own label server and stops it on dispose, so the in-memory data never
    /// carries over between tests.
    /// </summary>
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

        /// <summary>
        /// SaaS provider pointed at the token and articles paths of this server as user admin. A
        /// different password makes the login fail.
        /// </summary>
        private SolusSaaS Provider(string password) =>
            new SolusSaaS(root + "/common/api/v2/token", root + "/common/api/v2/common/articles", "admin", password);

        /// <summary>Each refusal once, with the prefix its callers check; a server that is down fails at the token.</summary>
        [Fact]
        public async Task Refusals_CarryTheCallersPrefixes_DownServerFailsAtTheToken()
        {
            // OUTRA is not a known store and NAOEXISTE is not a stored article, so both give 400.
            // Once the server is stopped, the call fails at the token step, before anything is
            // sent.
            Assert.StartsWith("Falha ao enviar o artigo: 400", await saas.SendAllItems("JLD", "OUTRA", "[]"));
            Assert.StartsWith("Erro ao atualizar EANs: 400", await saas.UpdateArticleBarcodes("JLD", "LOJA1", "NAOEXISTE", new List<string> { "1" }));
            server.Stop();
            Assert.StartsWith("Falha ao obter o token", await saas.SendAllItems("JLD", "LOJA1", "[]"));
        }

        [Fact]
        public async Task LabelInfo_OfALinkedLabel_NullOnceUnlinked()
        {
            // Store data is seeded straight into the server's dictionaries.
            server.Articles["LOJA1"] = new Dictionary<string, JObject> { ["A1"] = new JObject { ["articleName"] = "Maçã" } };
            server.Links["LOJA1"] = new Dictionary<string, List<string>> { ["L1"] = new List<string> { "A1" } };

            var label = await saas.GetLabelInfo("JLD", "LOJA1", "L1");
            Assert.Equal("L1", label.LabelCode);
            Assert.Equal("Maçã", label.ArticleList[0].ArticleName);

            server.Links["LOJA1"].Clear();
            // An unlinked label gives 404 from the server, which the provider turns into null.
            Assert.Null(await saas.GetLabelInfo("JLD", "LOJA1", "L1"));
        }

        [Fact]
        public async Task Templates_FitTheLabelSize()
        {
            var templates = await saas.GetTemplates("JLD", "LOJA1", 400, 300);
            Assert.Equal("4.2 BWR", Assert.Single(templates).TypeName);
            // A failed login gives an empty list here rather than an exception.
            Assert.Empty(await Provider("errada").GetTemplates("JLD", "LOJA1", 400, 300));
        }

        [Fact]
        public async Task ArticleFieldNames_ComeFromTheServer_OrThrow()
        {
            Assert.Equal(server.FieldNames, await saas.GetArticleFieldNames("JLD"));
            // An unknown company gets 403, and this call throws on it.
            await Assert.ThrowsAsync<Exception>(() => saas.GetArticleFieldNames("XPTO"));
        }

        [Fact]
        public async Task EanMappingFile_IsWrittenFromTheStoresBarcodes()
        {
            server.Barcodes["LOJA1"] = new Dictionary<string, List<string>> { ["A1"] = new List<string> { "5601" } };
            var file = Path.GetTempFileName();
            // GetTempFileName creates the file. Deleting it now lets the final File.Exists prove
            // that a failed call writes nothing.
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
            // On-premises takes no credentials. GetToken only checks that the root path answers
            // 200.
            var onPrem = new SolusOnPrem(root + "/dashboardWeb/common", "", "", "");
            Assert.Equal(("OK", "200"), await onPrem.GetToken());
            Assert.Contains("\"responseCode\":\"200\"", await onPrem.SendAllItems("JLD", "LOJA1", "[{\"articleId\":\"A9\"}]"));
            Assert.True(server.Articles["LOJA1"].ContainsKey("A9"));

            // Nothing listens on port 1, so the check reports ERROR instead of throwing.
            Assert.Equal("ERROR", (await new SolusOnPrem("http://127.0.0.1:1/dashboardWeb/common", "", "", "").GetToken()).resultCode);
        }

        [Fact]
        public void UpdateServiceConfigFile_StartsTheServiceWithItsConfig()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var service = Path.Combine(dir, "service.sh");
            // The script writes its own arguments to args.txt beside itself. chmod makes it
            // executable.
            File.WriteAllText(service, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + service).WaitForExit();

            new ExtensibilityHelper(new SmartFramework.Sage50c.SmartApp()).UpdateServiceConfigFile(SageProduct.Sage50c, "EMP1", "PC1", service);

            var args = Path.Combine(dir, "args.txt");
            // The service is started without waiting, so the test polls up to 100 × 100 ms = 10 s
            // for the file.
            for (int i = 0; i < 100 && !File.Exists(args); i++) Thread.Sleep(100);
            // All settings travel in one -sp argument as comma-separated key:value pairs.
            Assert.Equal("-spSageVersion:Sage50c,SageCompanyID:EMP1,MachineID:PC1,CloseAppOnConfigRun:true", File.ReadAllText(args).Trim());
        }
    }
}
