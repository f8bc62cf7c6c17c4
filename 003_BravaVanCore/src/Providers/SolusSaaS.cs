using BravaVan.Core.Interfaces;
using BravaVan.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BravaVan.Core.Providers
{
    /// <summary>
    /// SoluM label server in the cloud. URL is the login endpoint and URL2 the articles endpoint;
    /// every other endpoint lies beside the articles one. Failures come back as text that starts
    /// with the messages the callers test; success returns the supplier's raw response.
    /// </summary>
    public class SolusSaaS : IProvider
    {
        public string URL { get; set; }
        public string URL2 { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }

        public SolusSaaS(string url, string url2, string login, string password)
        {
            URL = url;
            URL2 = url2;
            Login = login;
            Password = password;
        }

        protected virtual string ArticlesUrl => URL2;
        /// <summary>
        /// Drops the last path segment of URL2, so "a/b/articles/" gives "a/b". URL2 must contain a
        /// '/', or Substring throws.
        /// </summary>
        protected virtual string CommonUrl => URL2.Substring(0, URL2.TrimEnd('/').LastIndexOf('/'));

        /// <summary>
        /// On failure this returns ("ERROR", status code or exception message), else (token, status
        /// code). A 2xx body without responseMessage.access_token also gives "ERROR", and a body
        /// that is not JSON ends in the catch.
        /// </summary>
        public virtual async Task<(string resultCode, string resultMessage)> GetToken()
        {
            try
            {
                using (var http = new HttpClient())
                {
                    var body = JsonConvert.SerializeObject(new { username = Login, password = Password });
                    var response = await http.PostAsync(URL, new StringContent(body, Encoding.UTF8, "application/json"));
                    var code = ((int)response.StatusCode).ToString();
                    if (!response.IsSuccessStatusCode)
                        return ("ERROR", code);
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                    return ((string)json["responseMessage"]?["access_token"] ?? "ERROR", code);
                }
            }
            catch (Exception ex)
            {
                return ("ERROR", ex.Message);
            }
        }

        /// <summary>
        /// Sends one request with the login token. A refused answer comes back as failure + status
        /// and body, or as the supplier's own answer when no failure text is given.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string url, string json, string failure)
        {
            // A new token is fetched for every request, so each call makes two round trips.
            var (token, code) = await GetToken();
            if (token == "ERROR")
                return "Falha ao obter o token: " + code;
            try
            {
                using (var http = new HttpClient())
                using (var request = new HttpRequestMessage(method, url))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    if (json != null)
                        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await http.SendAsync(request);
                    var text = await response.Content.ReadAsStringAsync();
                    // With failure null, the body comes back unchanged even on an error status.
                    // Callers of AssignLabel, UnassignLabel and BlinkLabel must read it
                    // themselves.
                    if (response.IsSuccessStatusCode || failure == null)
                        return text;
                    // Failure "Erro" with a 404 and body X gives "Erro: 404 X". The readers below
                    // rely on such text never starting with "{".
                    return $"{failure}: {(int)response.StatusCode} {text}";
                }
            }
            catch (Exception ex)
            {
                return "Erro na solicitação HTTP: " + ex.Message;
            }
        }

        /// <summary>
        /// A null company or store goes as an empty value. Both are escaped, so "a b" goes as
        /// a%20b.
        /// </summary>
        private static string Query(string company, string storeID) =>
            "?company=" + Uri.EscapeDataString(company ?? "") + "&store=" + Uri.EscapeDataString(storeID ?? "");

        /// <summary>
        /// articleData holds the mapped label fields; the article id is its SKU, else its ITEM_ID.
        /// </summary>
        public Task<string> SendNewItem(string company, string storeID, dynamic articleData)
        {
            // articleData must be an IDictionary<string, object>, such as an ExpandoObject;
            // anything else throws InvalidCastException here.
            var data = new Dictionary<string, object>((IDictionary<string, object>)articleData);
            data.TryGetValue("SKU", out var sku);
            data.TryGetValue("ITEM_ID", out var itemId);
            data.TryGetValue("ITEM_NAME", out var name);
            // SKU is used only when that key holds a non-null value, and articleName is null when
            // ITEM_NAME is absent. The whole dictionary, SKU and ITEM_ID included, is sent again
            // under data.
            var article = new { articleId = sku ?? itemId, articleName = name, data };
            // Wrapped as a one-element array, the same shape SendAllItems passes through.
            return SendAllItems(company, storeID, JsonConvert.SerializeObject(new[] { article }));
        }

        /// <summary>
        /// jsonArticles goes as the body unchanged.
        /// </summary>
        public Task<string> SendAllItems(string company, string storeID, string jsonArticles) =>
            Send(HttpMethod.Post, ArticlesUrl + Query(company, storeID), jsonArticles, "Falha ao enviar o artigo");

        public Task<string> AssignLabel(string company, string storeID, string ArticleList) =>
            Send(HttpMethod.Post, CommonUrl + "/labels/link" + Query(company, storeID), ArticleList, null);

        public Task<string> UnassignLabel(string company, string storeID, string labelID) =>
            Send(HttpMethod.Post, CommonUrl + "/labels/unlink" + Query(company, storeID), JsonConvert.SerializeObject(new { labelList = new[] { labelID } }), null);

        public Task<string> BlinkLabel(string company, string storeID, string jsonData) =>
            Send(HttpMethod.Put, CommonUrl + "/labels/contents/led" + Query(company, storeID), jsonData, null);

        /// <summary>
        /// Returns null when the supplier does not know the label or cannot be reached.
        /// </summary>
        public async Task<LabelModel> GetLabelInfo(string company, string storeID, string labelID)
        {
            // labelID is escaped here because it is not part of Query. "&label=" relies on Query
            // having opened the query string.
            var text = await Send(HttpMethod.Get, CommonUrl + "/labels" + Query(company, storeID) + "&label=" + Uri.EscapeDataString(labelID), null, "Erro");
            // Failure text gives null, as does a body not starting with "{" or an empty labelList.
            if (!text.StartsWith("{"))
                return null;
            return JObject.Parse(text)["labelList"]?.FirstOrDefault()?.ToObject<LabelModel>();
        }

        /// <summary>
        /// Returns an empty list when the call fails.
        /// </summary>
        public async Task<List<TemplateTypeModel>> GetTemplates(string company, string storeID, int width, int height)
        {
            var text = await Send(HttpMethod.Get, CommonUrl + "/templates/type" + Query(company, storeID) + $"&width={width}&height={height}", null, "Erro");
            if (!text.StartsWith("{"))
                return new List<TemplateTypeModel>();
            return JObject.Parse(text)["templateTypeList"]?.ToObject<List<TemplateTypeModel>>() ?? new List<TemplateTypeModel>();
        }

        /// <summary>
        /// Throws with the supplier's answer when the names cannot be read.
        /// </summary>
        public async Task<List<string>> GetArticleFieldNames(string company)
        {
            var text = await Send(HttpMethod.Get, CommonUrl + "/articles/upload/format?company=" + Uri.EscapeDataString(company ?? ""), null, "Erro");
            // A body missing articleAddInfo makes ToObject throw NullReferenceException instead.
            if (!text.StartsWith("{"))
                throw new Exception(text);
            return JObject.Parse(text)["articleAddInfo"].ToObject<List<string>>();
        }

        /// <summary>
        /// The store id goes as stationCode of the single mapping item, not as a query parameter.
        /// </summary>
        public Task<string> UpdateArticleBarcodes(string company, string storeID, string ItemID, List<string> eans) =>
            UpdateArticleBarcodesBulk(company, new List<BarcodeMappingItem> { new BarcodeMappingItem { articleId = ItemID, stationCode = storeID, eans = eans } });

        public Task<string> UpdateArticleBarcodesBulk(string company, List<BarcodeMappingItem> items) =>
            Send(HttpMethod.Post, CommonUrl + "/articles/barcodes?company=" + Uri.EscapeDataString(company ?? ""), JsonConvert.SerializeObject(items), "Erro ao atualizar EANs");

        /// <summary>
        /// Writes the store's article-to-EAN mapping to filePath and returns the supplier's answer.
        /// </summary>
        public async Task<string> GetEanMappingFile(string company, string storeID, string filePath)
        {
            var text = await Send(HttpMethod.Get, CommonUrl + "/articles/barcodes" + Query(company, storeID), null, "Erro");
            // Only a body starting with "{" is written, and it overwrites any existing file.
            // Failure text is returned without touching the file.
            if (text.StartsWith("{"))
                File.WriteAllText(filePath, text);
            return text;
        }

        /// <summary>
        /// One string per label field of the default field map; FormComm checks field names against it.
        /// </summary>
        public class Article
        {
            public string ITEM_ID { get; set; }
            public string ITEM_NAME { get; set; }
            public string ITEM_DESCRIPTION { get; set; }
            public string BARCODE { get; set; }
            public string SALE_PRICE { get; set; }
            public string WEIGHT { get; set; }
            public string AISLE_LOCATION { get; set; }
            public string COUNTRY_OF_ORIGIN { get; set; }
            public string SKU { get; set; }
            public string LIST_PRICE { get; set; }
            public string CLEARANCE_PRICE { get; set; }
            public string UNIT_PRICE { get; set; }
            public string UNIT_PRICE_UNIT { get; set; }
            public string PACK_QUANTITY { get; set; }
            public string WEIGHT_UNIT { get; set; }
            public string DEPARTMENT { get; set; }
            public string MANUFACTURER { get; set; }
            public string ITEM_DIMENSIONS { get; set; }
            public string BRAND { get; set; }
            public string MODEL { get; set; }
            public string COLOR { get; set; }
            public string INVENTORY { get; set; }
            public string START_DATE { get; set; }
            public string END_DATE { get; set; }
            public string LANGUAGE { get; set; }
            public string CATEGORY_01 { get; set; }
            public string CATEGORY_02 { get; set; }
            public string CATEGORY_03 { get; set; }
            public string MISC_01 { get; set; }
            public string MISC_02 { get; set; }
            public string MISC_03 { get; set; }
            public string DISPLAY_PAGE_1 { get; set; }
            public string DISPLAY_PAGE_2 { get; set; }
            public string DISPLAY_PAGE_3 { get; set; }
            public string DISPLAY_PAGE_4 { get; set; }
            public string DISPLAY_PAGE_5 { get; set; }
            public string DISPLAY_PAGE_6 { get; set; }
            public string DISPLAY_PAGE_7 { get; set; }
            public string NFC_DATA { get; set; }
        }

        /// <summary>
        /// Property names are lower-case because they are serialized as they stand into the
        /// barcodes request body.
        /// </summary>
        public class BarcodeMappingItem
        {
            public string articleId { get; set; }
            public string stationCode { get; set; }
            public List<string> eans { get; set; }
        }

        /// <summary>
        /// An article shown on a label.
        /// </summary>
        public class ArticleModel
        {
            [JsonProperty("articleId")] public string ArticleId { get; set; }
            [JsonProperty("articleName")] public string ArticleName { get; set; }
        }

        /// <summary>
        /// Where a label hangs in the store.
        /// </summary>
        public class PositionModel
        {
        }
    }
}
