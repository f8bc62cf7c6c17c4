using System;
using System.Linq;
using Xunit;

namespace BravaVan.Tests
{
    /// <summary>
    /// BravaVanService.exe run as its README start does, on the sample company.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly SolumServer.LabelServer server;
        private readonly Sample sample;

        public ServiceTests()
        {
            string root;
            (server, root) = Servers.StartLabelServer();
            // The sample's settings point at this server's root.
            sample = new Sample(root);
        }

        public void Dispose()
        {
            server.Stop();
            sample.Dispose();
        }

        /// <summary>
        /// SQLite returns COUNT(*) as a long.
        /// </summary>
        private long Count(string table) => (long)sample.Rows("SELECT COUNT(*) FROM " + table)[0][0];

        [Fact]
        public void Store_SendsEveryItemInBatchesWithEans_AndRecordsIt()
        {
            // Run waits for the program to exit, so the asserts see the finished run.
            sample.Run("BravaVanService.exe", "S=1", "-s");

            Assert.Equal(new[] { "A001", "A002", "A003" }, server.Articles["LOJA1"].Keys.OrderBy(k => k));
            Assert.Equal("7.99", (string)server.Articles["LOJA1"]["A002"]["data"]["SALE_PRICE"]);
            Assert.Equal(new[] { "5601234000011", "5601234000012" }, server.Barcodes["LOJA1"]["A001"].OrderBy(e => e));
            // NumberItemsBatch is 2: two batches, a sync log each, a price record per item.
            Assert.Equal(2, Count("UX_SD_SyncLogs WHERE EntityID = 'ALL' AND Key2 = '1'"));
            // Row 2 by item id is A003, the last of three.
            Assert.Equal(new object[] { "A003", "3.49" }, sample.Rows("SELECT EntityID, OtherValue FROM UX_SD_ExtraData WHERE Key1 = 'PRICE' AND Key2 = '1' ORDER BY EntityID")[2]);
            // Three lines, one per item, against two batch logs.
            Assert.Equal(3, sample.FileText("Store1_log.txt").Split('\n').Count(l => l.Contains("Artigo actualizados com sucesso")));
        }

        [Fact]
        public void RefusedSend_IsLoggedAndWritesNoPrice()
        {
            // The server refuses the service's credentials, so the token request fails.
            server.Password = "outra";

            sample.Run("BravaVanService.exe", "S=1", "-s");

            Assert.Contains("Erro ao actualizar artigos! Falha ao obter o token: 401", sample.FileText("Store1_log.txt"));
            Assert.Equal(0, Count("UX_SD_ExtraData"));
            Assert.Equal(0, Count("UX_SD_SyncLogs"));
        }

        [Fact]
        public void PriceRecord_KeyedByItemId_WhenSkuDiffers_AndPriceUnmapped()
        {
            sample.Execute("UPDATE ConfGeneric SET SettingValue = replace(replace(SettingValue, '\"SKU\",\"Value\":\"ItemID\"', '\"SKU\",\"Value\":\"CodigoBarras\"'), '\"SALE_PRICE\",\"Value\":\"PrecoVendaCIVA\"', '\"SALE_PRICE\",\"Value\":\"\"')");

            sample.Run("BravaVanService.exe", "S=1", "-s");

            Assert.Contains("5601234000028", server.Articles["LOJA1"].Keys);
            // The -u change filter joins the price record on the item id.
            Assert.Equal(new object[] { "A001", "" }, sample.Rows("SELECT EntityID, OtherValue FROM UX_SD_ExtraData ORDER BY EntityID")[0]);
            // One record per item, three in all.
            Assert.Equal(3, Count("UX_SD_ExtraData"));
        }

        [Fact]
        public void Arguments_NoStore_UnknownStore_NoLog_NoSettings()
        {
            sample.Run("BravaVanService.exe", "-s");
            Assert.Contains("Não foi definido o parametro LOJA ! (Ex: S=1)", sample.FileText("error_log.txt"));

            // An unknown store sends nothing.
            sample.Run("BravaVanService.exe", "S=9", "-s");
            Assert.Empty(server.Articles);

            sample.Run("BravaVanService.exe", "-s", "-l");
            // With -l neither run writes a log: no store log, and the missing store adds no second
            // error line.
            sample.Run("BravaVanService.exe", "S=1", "-s", "-l");
            Assert.Equal(3, server.Articles["LOJA1"].Count);
            Assert.Null(sample.FileText("Store1_log.txt"));
            Assert.Equal(1, sample.FileText("error_log.txt").Split('\n').Count(l => l.Contains("LOJA")));

            // Without settings the run fails with the usual update error.
            sample.Execute("DELETE FROM ConfGeneric");
            sample.Run("BravaVanService.exe", "S=1", "-s");
            Assert.Contains("Erro ao actualizar artigos!", sample.FileText("Store1_log.txt"));
        }
    }
}
