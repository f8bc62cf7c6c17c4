// Stand-in for the SoluM electronic shelf label server (cloud and on-premises). It serves the
// endpoints BravaVan's providers call, keeps what it is sent in memory, requires the login token
// on the cloud paths, checks company and store, and answers in the supplier's format.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SolumServer
{
    public class LabelServer
    {
        public const string CloudRoot = "/common/api/v2";
        public const string OnPremRoot = "/dashboardWeb/common";

        public string User = "admin", Password = "admin", Company = "JLD";
        public HashSet<string> Stores = new HashSet<string> { "LOJA1" };
        public List<string> FieldNames = new List<string> { "ITEM_ID", "ITEM_NAME", "ITEM_DESCRIPTION", "BARCODE", "SALE_PRICE", "SKU", "NFC_DATA" };
        public List<JObject> Templates = new List<JObject>
        {
            JObject.FromObject(new { typeName = "2.2 BWR", templateSize = "296x152", templateColor = "BWR", width = 296, height = 152 }),
            JObject.FromObject(new { typeName = "4.2 BWR", templateSize = "400x300", templateColor = "BWR", width = 400, height = 300 })
        };

        // store -> articleId -> article / EANs; store -> labelCode -> articleIds
        public Dictionary<string, Dictionary<string, JObject>> Articles = new Dictionary<string, Dictionary<string, JObject>>();
        public Dictionary<string, Dictionary<string, List<string>>> Barcodes = new Dictionary<string, Dictionary<string, List<string>>>();
        public Dictionary<string, Dictionary<string, List<string>>> Links = new Dictionary<string, Dictionary<string, List<string>>>();
        public List<JObject> LedRequests = new List<JObject>();

        private readonly HttpListener listener = new HttpListener();
        private readonly string token = Guid.NewGuid().ToString("N");

        public LabelServer(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            var server = new LabelServer(args.Length > 0 ? int.Parse(args[0]) : 8085);
            server.Start();
            Console.WriteLine("Servidor de etiquetas em http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8085"));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        private void Accept(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            Serve(context);
        }

        public void Stop() => listener.Close();

        private void Serve(HttpListenerContext context)
        {
            int status;
            object answer;
            lock (this)
            {
                try { (status, answer) = Route(context.Request); }
                catch (JsonException ex) { (status, answer) = Fail(400, ex.Message); }
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static (int, object) Fail(int status, string message) =>
            (status, new { responseCode = status.ToString(), responseMessage = message });

        private static (int, object) Ok(object extra = null)
        {
            var answer = new JObject { ["responseCode"] = "200", ["responseMessage"] = "SUCCESS" };
            if (extra != null) answer.Merge(JObject.FromObject(extra));
            return (200, answer);
        }

        private (int, object) Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var body = new StreamReader(request.InputStream).ReadToEnd();
            if (path == CloudRoot + "/token" && request.HttpMethod == "POST")
            {
                var login = JObject.Parse(body);
                if ((string)login["username"] != User || (string)login["password"] != Password)
                    return Fail(401, "Invalid username or password");
                return (200, new { responseCode = "200", responseMessage = new { access_token = token, token_type = "Bearer", expires_in = 3600 } });
            }
            string route;
            if (path.StartsWith(CloudRoot + "/common"))
            {
                if (request.Headers["Authorization"] != "Bearer " + token)
                    return Fail(401, "Unauthorized");
                route = path.Substring((CloudRoot + "/common").Length);
            }
            else if (path.StartsWith(OnPremRoot))
                route = path.Substring(OnPremRoot.Length);
            else
                return Fail(404, "Not found");

            if (route == "")
                return Ok();
            if (request.QueryString["company"] != Company)
                return Fail(403, "Company not found");
            var store = request.QueryString["store"];
            var key = request.HttpMethod + " " + route;
            if (key == "GET /articles/upload/format")
                return Ok(new { articleAddInfo = FieldNames });
            if (key == "POST /articles/barcodes")
            {
                foreach (var item in JArray.Parse(body))
                {
                    var station = (string)item["stationCode"];
                    var articleId = (string)item["articleId"];
                    if (!Stores.Contains(station ?? ""))
                        return Fail(400, "Store not found: " + station);
                    if (!For(Articles, station).ContainsKey(articleId ?? ""))
                        return Fail(400, "Article not found: " + articleId);
                    For(Barcodes, station)[articleId] = item["eans"].ToObject<List<string>>();
                }
                return Ok();
            }
            if (key == "GET /templates/type")
                return Ok(new { templateTypeList = Templates.Where(t => (string)t["width"] == request.QueryString["width"] && (string)t["height"] == request.QueryString["height"]) });

            if (!Stores.Contains(store ?? ""))
                return Fail(400, "Store not found");
            switch (key)
            {
                case "POST /articles":
                    var articles = JArray.Parse(body);
                    if (articles.Any(a => string.IsNullOrWhiteSpace((string)a["articleId"])))
                        return Fail(400, "articleId is required");
                    foreach (JObject article in articles)
                        For(Articles, store)[(string)article["articleId"]] = article;
                    return Ok();
                case "GET /articles/barcodes":
                    return Ok(new { barcodeList = For(Barcodes, store).Select(b => new { articleId = b.Key, eans = b.Value }) });
                case "POST /labels/link":
                    foreach (var assign in JObject.Parse(body)["assignList"])
                    {
                        var ids = assign["articleIdList"].ToObject<List<string>>();
                        if (ids.Any(id => !For(Articles, store).ContainsKey(id)))
                            return Fail(400, "Article not found");
                        For(Links, store)[(string)assign["labelCode"]] = ids;
                    }
                    return Ok();
                case "POST /labels/unlink":
                    foreach (var label in JObject.Parse(body)["labelList"])
                        if (!For(Links, store).Remove((string)label))
                            return Fail(400, "Label not linked: " + label);
                    return Ok();
                case "PUT /labels/contents/led":
                    var leds = JArray.Parse(body);
                    if (leds.Any(l => !For(Links, store).ContainsKey((string)l["labelCode"] ?? "")))
                        return Fail(400, "Label not linked");
                    LedRequests.AddRange(leds.Cast<JObject>());
                    return Ok();
                case "GET /labels":
                    var code = request.QueryString["label"];
                    if (!For(Links, store).TryGetValue(code ?? "", out var linked))
                        return Fail(404, "Label not found");
                    var list = linked.Select(id => new { articleId = id, articleName = (string)For(Articles, store)[id]["articleName"] });
                    return Ok(new { labelList = new[] { new { labelCode = code, networkStatus = true, articleList = list } } });
            }
            return Fail(404, "Not found");
        }

        private static Dictionary<string, T> For<T>(Dictionary<string, Dictionary<string, T>> map, string store)
        {
            if (!map.TryGetValue(store, out var inner))
                map[store] = inner = new Dictionary<string, T>();
            return inner;
        }
    }
}
