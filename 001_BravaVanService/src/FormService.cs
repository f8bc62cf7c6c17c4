/*
 * Runs as a hidden Windows Forms process that reads one store's settings from the database, runs
 * that store's item query and sends the rows in batches to an external article service through
 * SolusSaaS. The constructor parses the command-line switches and installs an assembly resolver.
 * The Load handler then initializes the shared static SmartApp and starts UpdateStore, which does
 * all the work and closes the application. After each accepted batch it records a sync log entry
 * and writes one price marker per item to UX_SD_ExtraData. The -u mode later compares each
 * marker's DtAlt against the item's change time, so that only changed items are sent again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SmartFramework.Core.Utilities;
using System.Reflection;
using System.Windows.Forms;
using BravaVan.Core.Providers;
using System.IO;
using S50cData22;
using ADODB;


using SmartFramework.Sage50c.Helpers;
using System.Threading.Tasks;
using SmartFramework.Core.Extensions;
using SmartFramework.Sage50c.EF;



namespace BravaVan.Service
{
    public class FormService : Form
    {
        /// <summary>
        /// One SmartApp instance is shared by every method here. It must be initialized in
        /// FormService_Load before any Engine, DTO or Logger member is used.
        /// </summary>
        public static SmartFramework.Sage50c.SmartApp SmartApp = new SmartFramework.Sage50c.SmartApp();
        /// <summary>
        /// Set by the -s switch. When true, every MessageBox is suppressed; file and logger output
        /// still happen.
        /// </summary>
        public bool silence;
        /// <summary>
        /// Set by the -u switch. UpdateStore then appends an EXISTS filter to the store query so
        /// that only items changed since their last recorded price marker are sent.
        /// </summary>
        public bool onlyUpdate;
        /// <summary>
        /// Set by the -l switch. It makes addLogFile return at once, but it does not affect
        /// SmartApp.Logger.
        /// </summary>
        public bool noLog = false;

        public static string SyncStoreID = "0";

        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Returns everything after the first "s=" in the argument, or "0" when there is none. For
        /// example, "s=12" gives "12". Because the constructor lowercases the argument first,
        /// "S=12" works too. The "-s" switch has no "=", so it yields "0" and is not taken as a
        /// store.
        /// </summary>
        private string getStoreID(string arg)
        {

            int p1 = arg.IndexOf("s=");
            if (p1 != -1)
            {
                p1 = arg.IndexOf("=", p1) + 1;
                return arg.Substring(p1);
            }

            return ("0");
        }

        /// <summary>
        /// "0" means no store was given. The constructor only fills this while it is still "0", so
        /// the first argument holding "s=" wins. FormService_Load aborts the run when it stays "0".
        /// </summary>
        public string StoreID = "0";





        /// <summary>
        /// Appends one line to a text log. A relative name resolves against the process's current
        /// directory. Any I/O error is written to the console and swallowed, so logging never stops
        /// the sync.
        /// </summary>
        public void addLogFile(string nameFile, string newLine)
        {
            if(noLog) {
                return;
            }

            try
            {
                if (!File.Exists(nameFile))
                {
                    using (StreamWriter writer = File.CreateText(nameFile))
                    {
                        writer.WriteLine(newLine);
                    }
                }
                else
                {
                    using (StreamWriter writer = File.AppendText(nameFile))
                    {
                        writer.WriteLine(newLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ocorreu um erro ao adicionar linha ao arquivo de log: " + ex.Message);

            }
        }
        /// <summary>
        /// Sets up the run before the form loads. The directory list and the resolve handler must
        /// both be in place before FormService_Load calls SmartApp.Init, which may need assemblies
        /// found only through those directories.
        /// </summary>
        public FormService(string[] args)
        {
            InitializeComponent();

            // Each configured probe directory has its placeholder replaced by the drive root of
            // the executable's folder. For example, a base directory of C:\Apps\Van\ gives "C:\".
            // The field initializers for BaseDirectoryRoot and ListOfDirectories have already run
            // by this point.
            SmartApp.DirectoriesAssemblyResolve.ForEach(directory =>
            {
                this.ListOfDirectories.Add(directory.Replace("#BaseDirectoryRoot#", this.BaseDirectoryRoot));
            });
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            // The form has no visible UI. It exists so that its Load event starts the work, and it
            // stays hidden and off the taskbar throughout.
            this.Visible = false;
            this.ShowInTaskbar = false;
            this.Opacity = 0;




            // Processa os argumentos
            for (int idx = 0; idx < args.Length; idx++)
            {
                // Once a store id other than "0" has been found, later "s=" arguments are ignored.
                // The switch checks that follow are exact, case-insensitive matches on the whole
                // argument.
                if (StoreID == "0")
                {
                    StoreID = getStoreID(args[idx].ToLower());
                }
                if (args[idx].ToLower() == "-s")
                {
                    silence = true;
                }
                if (args[idx].ToLower() == "-u")
                {
                    onlyUpdate = true;
                }
                if (args[idx].ToLower() == "-l")
                {
                    noLog = true;
                }
            }
        }

        string BaseDirectoryRoot { get; set; } = System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        List<string> ListOfDirectories = new List<string>();
        /// <summary>
        /// Called by the runtime when it cannot find an assembly. The handler looks for "&lt;simple
        /// name&gt;.dll" in each probe directory in list order and loads the first file that
        /// exists. Returning null, including after any exception, tells the runtime that this
        /// handler could not supply the assembly.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var assemblyName = new System.Reflection.AssemblyName(args.Name).Name;
                foreach (var v in this.ListOfDirectories)
                {
                    var fName = System.IO.Path.Combine(v, $"{assemblyName}.dll");
                    if (System.IO.File.Exists(fName))
                        return System.Reflection.Assembly.LoadFrom(fName);
                }
            }
            catch (Exception) { }

            return null;
        }

        private Timer _progressTimer;

        private void _progressTimer_Tick(object sender, EventArgs e)
        {
            int i = (int)_progressTimer.Tag;
            SmartApp.Engine.DataManager.Events.DBStatusProgress(0, string.Format("{0}/100", ++i));
            if (i > 100)
            {
                i = 0;
            }
            _progressTimer.Tag = i;
            Application.DoEvents();
        }

        /// <summary>
        /// This is the entry point of the run. The friendly name passed to Init differs from the
        /// _appName set afterwards, so Init sees "BravaVanSage" and later code sees "BravaVan".
        /// </summary>
        private void FormService_Load(object sender, EventArgs e)
        {
            string appFriendlyName = "BravaVan";

            appFriendlyName = "BravaVanSage";
            SmartApp.Init("", appFriendlyName, FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, false, true, false, Environment.UserInteractive, false, false, null);

            SmartApp._appName = "BravaVan";

            // Without a store id nothing can be synced. The error goes to error_log.txt, and Exit
            // plus return keep UpdateStore from starting.
            if (StoreID == "0")
            {
                if (!silence) { MessageBox.Show("Loja não encontrada!"); }
                addLogFile("error_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Não foi definido o parametro LOJA ! (Ex: S=1) ");
                Application.Exit();
                return;
            }
            // UpdateStore is async void and is not awaited. Load returns at its first await, while
            // the message loop keeps running until UpdateStore calls Application.Exit.
            UpdateStore(StoreID);


        }


        /// <summary>
        /// A column-name and value pair. SearchDatabase adds one equality filter through
        /// SQLBuilder.AddTextKey for each pair.
        /// </summary>
        public class SQLBuilderTextKey
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. A null value stays null and concatenates as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Inserts or updates one UX_SD_ExtraData row identified by Key1, Key2, EntityID and
        /// Entity. It also stamps the row with the current time, user, workstation and session.
        /// Returns false and writes to the console on any exception, so callers only log the
        /// outcome.
        /// </summary>
        private bool WriteExtraData(string Entity, string EntityID, string Key1, string Key2, string Value, string OtherValue)
        {
            try
            {

                SQLBuilder SQL = new SQLBuilder
                {
                    TableName = "UX_SD_ExtraData"
                };
                SQL.AddTextKey("Key1", Key1);
                SQL.AddTextKey("Key2", Key2);
                SQL.AddTextKey("EntityID", EntityID);
                SQL.AddTextKey("Entity", Entity);

                // This existence check on the four key columns decides between the INSERT built
                // below and the UPDATE. The recordset is closed before the statement runs.
                var rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(SQL);

                var strsql = "INSERT INTO UX_SD_ExtraData (key1,key2,EntityID,Entity,Value,OtherValue,DtAlt,UserAlt,WorkstationID, SessionID) values ('" + EscapeSql(Key1) + "','" + EscapeSql(Key2) + "','" + EscapeSql(EntityID) + "','" + EscapeSql(Entity) + "','" + EscapeSql(Value) + "','" + EscapeSql(OtherValue) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SmartApp.Engine.SystemSettings.User.UserID.ToString() + "','" + SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID.ToString() + "','" + SmartApp.Engine.SystemSettings.TillSession.SessionID.ToString() + "')";
                // A matching row exists, so only its value columns and audit columns are
                // overwritten. The four key columns stay as they are, which keeps one row per key.
                if (!rs.EOF)
                {
                    strsql = "UPDATE UX_SD_ExtraData SET Value = '" + EscapeSql(Value) + "', OtherValue = '" + EscapeSql(OtherValue) + "', DtAlt = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', UserAlt = '" + SmartApp.Engine.SystemSettings.User.UserID.ToString() + "', WorkstationID = '" + SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID.ToString() + "', SessionID = '" + SmartApp.Engine.SystemSettings.TillSession.SessionID.ToString() + "' WHERE key1 = '" + EscapeSql(Key1) + "' AND key2 = '" + EscapeSql(Key2) + "' AND EntityID = '" + EscapeSql(EntityID) + "' AND Entity = '" + EscapeSql(Entity) + "'";
                }
                rs.Close();

                SmartApp.Engine.DataManager.MainProvider.Execute(strsql);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Builds a SELECT on Table with one equality filter per key pair. It returns FieldReturn
        /// from the first row as a string, or an empty string when no row matches. An unknown
        /// FieldReturn column throws to the caller.
        /// </summary>
        private string SearchDatabase(string Table, List<SQLBuilderTextKey> values, string FieldReturn)
        {

            SQLBuilder sqlBuilder = new SQLBuilder();
            sqlBuilder.TableName = Table;
            values.ForEach(v =>
            {
                sqlBuilder.AddTextKey(v.Key, v.Value);
            });

            var rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);
            if (!rs.EOF)
            {
                var strValue = rs.Fields[FieldReturn].Value.ToString();
                rs.Close();
                return strValue;
            }
            rs.Close();
            return "";

        }
        public class RootObject
        {
            public List<Store> Stores { get; set; }
        }

        public class Store
        {

            public string StoreID { get; set; }
            public string Provider { get; set; }
            public string URL { get; set; }
            public string URL2 { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
            public string Company { get; set; }
            public string StoreCode { get; set; }
            public string Active { get; set; }
            public string PriceLine { get; set; }
            public string QuerySQL { get; set; }

            public List<Field> Fields { get; set; }
        }

        /// <summary>
        /// One mapping from the store's "Fields" settings. Name is the key an article receives, and
        /// Value is the column it is read from in the QuerySQL result.
        /// </summary>
        public class Field
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }


        /// <summary>
        /// Returns the text of the first key whose value is present, not DBNull and not blank, or
        /// null if none qualifies. Case is ignored only if the source dictionary uses a
        /// case-insensitive comparer, as the article dictionaries in UpdateStore do. For example,
        /// given {SKU:" ", ITEM_ID:"A1"} and the keys SKU, articleId and ITEM_ID, it returns "A1".
        /// </summary>
        internal static string GetStringIgnoreCase(IDictionary<string, object> source, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    continue;
                }

                if (!source.TryGetValue(key, out object value) || value == null || value == DBNull.Value)
                {
                    continue;
                }

                var text = value.ToString();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    return text;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps each item id to its POSItemID values taken from POSIdentity. The work runs
        /// synchronously and is wrapped in a completed Task. Blank ids are dropped and duplicates
        /// are removed without regard to case. Ids with no POSIdentity rows are left out of the
        /// result.
        /// </summary>
        internal static Task<Dictionary<string, List<string>>> GetAdditionalEansByItemId(IEnumerable<string> itemIds)
        {
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            var ids = itemIds
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (ids.Count == 0)
            {
                return Task.FromResult(result);
            }

            // Load relations in manageable chunks to avoid heavy SQL parameter lists on larger catalogs.
            const int chunkSize = 500;
            // For example, 1200 distinct ids are queried as three chunks of 500, 500 and 200. Each
            // chunk list is passed as the value of @ItemIDs for the IN clause.
            for (var i = 0; i < ids.Count; i += chunkSize)
            {
                var chunk = ids.Skip(i).Take(chunkSize).ToList();
                var rows = SmartApp.DTO.Query<dynamic>(@"SELECT ItemID, POSItemID FROM POSIdentity WHERE ItemID IN @ItemIDs", new { ItemIDs = chunk });

                foreach (var row in rows)
                {
                    string itemId = Convert.ToString(row.ItemID);
                    string posItemId = Convert.ToString(row.POSItemID);

                    if (string.IsNullOrWhiteSpace(itemId) || string.IsNullOrWhiteSpace(posItemId))
                    {
                        continue;
                    }

                    // Result keys ignore case, so "a1" and "A1" share one list. Each list keeps
                    // the first-seen order and holds no duplicate codes.
                    if (!result.TryGetValue(itemId, out var eans))
                    {
                        eans = new List<string>();
                        result[itemId] = eans;
                    }

                    if (!eans.Contains(posItemId))
                    {
                        eans.Add(posItemId);
                    }
                }
            }

            return Task.FromResult(result);
        }



        /// <summary>
        /// This is async void, so FormService_Load does not wait for it. The hidden form keeps the
        /// process alive until one of the Application.Exit calls. Exceptions thrown while reading
        /// the settings, such as invalid settings JSON or missing keys, are logged and end the run.
        /// </summary>
        public async void UpdateStore(string storeID)
        {
            SmartApp.Logger.Info("UpdateStore started for StoreID=" + storeID);

            try
            {
                var values = new List<SQLBuilderTextKey>{
                    new SQLBuilderTextKey{
                        Key = "Key1",
                        Value = "BravaVan"
                    },
                    new SQLBuilderTextKey{
                        Key = "Key2",
                        Value = "Settings"
                    }
                };

                // The settings are one JSON document stored under Key1 "BravaVan" and Key2
                // "Settings". If no row exists, the empty string makes JObject.Parse throw, and
                // the outer catch logs the failure.
                var strsettings = SearchDatabase("ConfGeneric", values, "SettingValue");
                SmartApp.Logger.Info("Loaded store settings from database");


                // Deserialização
                var settings = JObject.Parse(strsettings);
                SmartApp.Logger.Info("Parsed store settings JSON");

                // Stores are matched by exact string equality of StoreID, and the first match wins
                // if ids repeat. A missing "Stores" array throws a NullReferenceException, which
                // the outer catch handles.
                var store = settings["Stores"].FirstOrDefault(s => s["StoreID"].ToString() == storeID);
                if (store != null)
                {
                    // This local shadows the StoreID field. It holds the same text as storeID and
                    // is the value used in log file names, query placeholders and markers below.
                    string StoreID = store["StoreID"].ToString();
                    // Every key read with ToString() here must exist in the store JSON. A missing key
                    // throws NullReferenceException, which the outer catch logs. Only NumberItemsBatch
                    // is optional.
                    string providerName = store["Provider"].ToString();
                    string url = store["URL"].ToString();
                    string url2 = store["URL2"].ToString();
                    string user = store["User"].ToString();
                    // The stored password is encrypted. It is decrypted here with CryptoUtility's
                    // generic key before being handed to SolusSaaS.
                    string psw = CryptoUtility.Decrypt(store["Password"].ToString(), CryptoUtility.GenericKey);
                    string company = store["Company"].ToString();
                    string storeCode = store["StoreCode"].ToString();
                    string active = store["Active"].ToString();
                    string priceLine = store["PriceLine"].ToString();
                    int numberItemsBatch = 0;
                    var strQuerySQL = store["QuerySQL"].ToString();


                    // The placeholders are replaced as plain text, not bound as parameters. For
                    // example, PriceLine "3" turns every "@PriceLine" into 3, so the settings
                    // decide whether the value needs quotes.
                    strQuerySQL = strQuerySQL.Replace("@PriceLine", priceLine);
                    strQuerySQL = strQuerySQL.Replace("@StoreID", StoreID);
                    SmartApp.Logger.Info("Prepared QuerySQL: " + strQuerySQL);


                    string descriptionValue = "Comunicação de todos os items";
                    // Batch size is optional. A missing or non-numeric value leaves 0, which later
                    // means that all articles go out in a single batch.
                    if (store["NumberItemsBatch"] != null && int.TryParse(store["NumberItemsBatch"].ToString(), out var parsedBatchSize))
                    {
                        numberItemsBatch = parsedBatchSize;
                    }

                    if (onlyUpdate)
                    {
                        // Keeps only items whose change moment is later than an existing ExtraData
                        // row for the same item. That moment is DtAlt's date plus HrAlt read as a
                        // fraction of a day, so 0.5 gives 43200 seconds, or 12:00:00. Items with
                        // no ExtraData row fail the EXISTS test. The SQL must alias the item table
                        // as i.
                        strQuerySQL += @"	    AND EXISTS (
            SELECT 1 
            FROM item i2
            INNER JOIN ux_sd_extradata ux ON i2.itemid=ux.EntityID 
            WHERE CONCAT(CONVERT(VARCHAR(10), i.DtAlt, 120),' ', CAST(CONVERT(VARCHAR,DATEADD(SECOND, i.HrAlt*86400, 0),108) AS TIME)) > CONCAT(CONVERT(VARCHAR(10), ux.DtAlt, 120),' ', cast(ux.DtAlt as time))
            AND i.ItemID = i2.ItemID
        )";
                        descriptionValue = "Comunicação de alterações";
                        SmartApp.Logger.Info("onlyUpdate enabled, updated QuerySQL for changes only");
                    }


                    // Extrair campos
                    var fields = store["Fields"].ToObject<List<Field>>();
                    SmartApp.Logger.Info($"Loaded {fields.Count} fields for mapping");

                    // Only the two provider names below are handled. Any other name skips all work
                    // and falls through to the final Exit. Both names send articles through
                    // SolusSaaS, but only "Solum SaaS" also looks up and sends extra EANs.
                    switch (providerName)
                    {

                        case "Solum SaaS":
                        case "Solum ESL":
                            try
                            {

                                SmartApp.Logger.Info("Executing mainProvider.Execute(QuerySQL)");
                                Recordset rs = SmartApp.Engine.DataManager.MainProvider.Execute(strQuerySQL);

                                // Pre-resolve mapped fields once to avoid indexer lookup exceptions during row conversion.
                                var mappedFields = new List<Tuple<string, string>>();
                                foreach (var item in fields)
                                {
                                    if (item == null || string.IsNullOrWhiteSpace(item.Name) || string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        continue;
                                    }

                                    try
                                    {
                                        // Reading a column name that the result set does not have
                                        // throws. That name is dropped here, once, so the per-row
                                        // loop can index only columns known to exist.
                                        var _ = rs.Fields[item.Value];
                                        mappedFields.Add(Tuple.Create(item.Name, item.Value));
                                    }
                                    catch
                                    {
                                        SmartApp.Logger.Warn($"Field '{item.Value}' not found in result set, skipping mapping.");
                                    }
                                }

                                SmartApp.Logger.Info($"Valid field mappings: {mappedFields.Count}");

                            
                                List<Dictionary<string, object>> articles = new List<Dictionary<string, object>>();
                                // Each row becomes an article dictionary keyed by the mapped
                                // names. NULL columns are left out instead of being stored as
                                // empty strings, so the lookups below treat them as absent.
                                while (rs.EOF == false)
                                {
                                    var article = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

                                    foreach (var item in mappedFields)
                                    {
                                        var rawValue = rs.Fields[item.Item2].Value;
                                        if (rawValue != null && rawValue != DBNull.Value)
                                        {
                                            article[item.Item1] = rawValue.ToString();
                                        }
                                    }
                                    var articleData = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

                                    foreach (var kv in article)
                                    {
                                        articleData[kv.Key] = kv.Value;
                                    }

                                    // The nested "data" object keeps every mapped field except
                                    // articleId. articleId is set at the top level from the SKU
                                    // fallback chain instead.
                                    articleData.Remove("articleId");

                                    // Build canonical payload for Solus:
                                    // - articleId: SKU (manual ref, base point)
                                    // - SKU: same normalized SKU value
                                    // - ITEM_ID: internal SAGE id (used by Sage to drive EAN updates)
                                    var articleSku = GetStringIgnoreCase(article, "SKU", "articleId", "ITEM_ID");
                                    // ITEM_ID falls back to the SKU value. So an article that has
                                    // any articleId also has a non-null ITEM_ID, which the marker
                                    // write below relies on.
                                    var articleItemId = GetStringIgnoreCase(article, "ITEM_ID") ?? articleSku;
                                    var articleName = GetStringIgnoreCase(article, "ITEM_NAME", "articleName");
                                    var articlePrice = GetStringIgnoreCase(article, "SALE_PRICE");
                                    articles.Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                                    {
                                        ["articleId"] = articleSku,
                                        ["SKU"] = articleSku,
                                        ["ITEM_ID"] = articleItemId,
                                        ["articleName"] = articleName,
                                        ["nfcUrl"] = "http://www.solum.com/p/B100001",
                                        ["articlePrice"] = articlePrice,
                                        ["data"] = articleData
                                    });


                                    rs.MoveNext();
                                }
                                rs.Close();


                                SmartApp.Logger.Info($"Loaded {articles.Count} articles from database");
                                // For example, with 1050 articles and NumberItemsBatch 500, the
                                // loop sends 500, 500 and 50 and logs them as batches 1, 2 and 3.
                                // With no articles and no batch size, batchSize is 0 and the loop
                                // does not run.
                                var batchSize = numberItemsBatch == 0 ? articles.Count : numberItemsBatch;
                                var hasSendErrors = false;

                                var eansByItemId = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                                if (providerName == "Solum SaaS")
                                {
                                    // The ids are collected for all articles at once, not per
                                    // batch, so the POSIdentity lookup runs once for the whole
                                    // run.
                                    var itemIds = articles
                                        .Select(a => a.ContainsKey("ITEM_ID") ? a["ITEM_ID"]?.ToString() : null)
                                        .ToList();

                                    SmartApp.Logger.Info($"Fetching EANs for {itemIds.Count} item IDs");
                                    eansByItemId = await GetAdditionalEansByItemId(itemIds);
                                    SmartApp.Logger.Info($"Fetched EANs for {eansByItemId.Count} items");
                                }

                                for (int i = 0; i < articles.Count; i += batchSize)
                                {
                                    var batch = articles.Skip(i).Take(batchSize).ToList();
                                    // Articles whose SKU chain produced no value are never sent
                                    // and get no price marker.
                                    var articlesToUpdate = batch.Where(a => a.TryGetValue("articleId", out var id) && id != null && !string.IsNullOrWhiteSpace(id.ToString())).ToList();
                                    SmartApp.Logger.Info($"Batch {i / batchSize + 1}: {articlesToUpdate.Count} articles to send");

                                    if (articlesToUpdate.Count == 0)
                                    {
                                        SmartApp.Logger.Warn("Batch has no valid articles to send.");
                                        continue;
                                    }

                                    // Each article is copied so that articlePrice can be left out
                                    // of the JSON. The original keeps the price for the ExtraData
                                    // write after a successful send.
                                    var strdata = JsonConvert.SerializeObject(articlesToUpdate.Select(article =>
                                    {
                                        var copy = new Dictionary<string, object>(article, StringComparer.OrdinalIgnoreCase);
                                        copy.Remove("articlePrice");
                                        return copy;
                                    }).ToList(), Newtonsoft.Json.Formatting.None);
                                    SmartApp.Logger.Info($"Serialized batch to JSON, length={strdata.Length}");

                                    var solusProvider = new SolusSaaS(url, url2, user, psw);
                                    SmartApp.Logger.Info("Sending articles to SolusSaaS API");
                                    var response = await solusProvider.SendAllItems(company, storeCode, strdata);
                                    SmartApp.Logger.Info("API response: " + response);

                                    // Any non-blank response not starting with one of the three
                                    // failure prefixes counts as success. The prefixes must match
                                    // the messages SendAllItems returns on failure.
                                    if (!string.IsNullOrWhiteSpace(response) &&
                                        !response.StartsWith("Falha ao enviar o artigo", StringComparison.OrdinalIgnoreCase) &&
                                        !response.StartsWith("Erro na solicitação HTTP", StringComparison.OrdinalIgnoreCase) &&
                                        !response.StartsWith("Falha ao obter o token", StringComparison.OrdinalIgnoreCase))
                                    {
                                        SmartApp.Logger.Info("Articles sent successfully, logging sync");
                                        // One sync log entry is written per accepted batch, with
                                        // EntityID "ALL". It is not written per article.
                                        UX_SD_SyncLogs reg = new UX_SD_SyncLogs();
                                        reg.Entity = "Item";
                                        reg.EntityID = "ALL";
                                        reg.Key1 = "PRICE";
                                        reg.Key2 = StoreID;
                                        reg.Value = descriptionValue;
                                        reg.WorkstationID = (int)SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID;
                                        reg.SessionID = (int)SmartApp.Engine.SystemSettings.TillSession.SessionID;
                                        reg.UserAlt = (int)SmartApp.Engine.SystemSettings.User.UserID;

                                        new FrameworkHelper(SmartApp).AddSyncLogV2(reg);

                                        // Some Solus environments keep EANs out of the base article update.
                                        // Update the dedicated barcodes endpoint in the same flow.
                                        if (providerName == "Solum SaaS" && solusProvider != null)
                                        {
                                            var mappingItems = new List<SolusSaaS.BarcodeMappingItem>();

                                            // Only articles that have both ids and at least one
                                            // EAN in the pre-fetched map are included. If the map
                                            // is empty, no barcode request is made.
                                            foreach (var article in articlesToUpdate)
                                            {
                                                var articleId = article.ContainsKey("articleId") ? article["articleId"]?.ToString() : null;
                                                var itemId = article.ContainsKey("ITEM_ID") ? article["ITEM_ID"]?.ToString() : null;

                                                if (string.IsNullOrWhiteSpace(articleId) || string.IsNullOrWhiteSpace(itemId))
                                                {
                                                    continue;
                                                }

                                                eansByItemId.TryGetValue(itemId, out var eans);

                                                if (eans == null || eans.Count == 0)
                                                {
                                                    continue;
                                                }

                                                mappingItems.Add(new SolusSaaS.BarcodeMappingItem
                                                {
                                                    articleId = articleId,
                                                    stationCode = storeCode,
                                                    eans = eans
                                                });
                                            }

                                            if (mappingItems.Count > 0)
                                            {
                                                SmartApp.Logger.Info($"Updating EANs for {mappingItems.Count} articles");
                                                var eansResponse = await solusProvider.UpdateArticleBarcodesBulk(company, mappingItems);
                                                SmartApp.Logger.Info("EANs API response: " + eansResponse);
                                                if (string.IsNullOrWhiteSpace(eansResponse) ||
                                                    eansResponse.StartsWith("Erro ao atualizar EANs", StringComparison.OrdinalIgnoreCase) ||
                                                    eansResponse.StartsWith("Falha ao obter o token", StringComparison.OrdinalIgnoreCase) ||
                                                    eansResponse.StartsWith("Erro na solicitação HTTP", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    hasSendErrors = true;
                                                    SmartApp.Logger.Error("Error updating EANs: " + eansResponse);
                                                    if (!silence)
                                                    {
                                                        MessageBox.Show("Erro ao actualizar EANs dos artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }
                                                    addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Erro ao actualizar EANs em lote! " + eansResponse);
                                                    // When the EAN update fails, this skips the price
                                                    // markers for the whole batch. Their old DtAlt
                                                    // stays, so a later -u run still sees these items as
                                                    // changed.
                                                    continue;
                                                }
                                            }
                                        }

                                        var anyNewChanges = false;
                                        // Every article in an accepted batch gets a marker whose
                                        // DtAlt is now. This is what makes the -u filter skip it
                                        // until the item changes again. A failed marker write is
                                        // only logged and does not set hasSendErrors.
                                        foreach (var article in articlesToUpdate)
                                        {
                                            // articlePrice comes from SALE_PRICE; an unmapped or NULL
                                            // price is recorded empty.
                                            var articleCode = article["articleId"].ToString();
                                            var articlePrice = article["articlePrice"]?.ToString();

                                            // EntityID is ITEM_ID, the key the -u change filter joins
                                            // on (ux.EntityID = itemid), not the SKU-based articleId.
                                            if (WriteExtraData("Item", article["ITEM_ID"].ToString(), "PRICE", StoreID, "Change Price", articlePrice))
                                            {
                                                addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Artigo actualizados com sucesso [" + articleCode + "]");
                                            }
                                            else
                                            {
                                                addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Erro ao gravar o preço do artigo [" + articleCode + "]");
                                            }
                                            anyNewChanges = true;
                                        }

                                        if (!anyNewChanges)
                                        {
                                            SmartApp.Logger.Info("No new changes to communicate in this batch");
                                            addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Sem novas alterações para comunicar!");
                                        }
                                    }
                                    else
                                    {
                                        // A rejected batch marks the run as failed but does not
                                        // stop later batches. Articles in this batch get no
                                        // markers.
                                        hasSendErrors = true;
                                        SmartApp.Logger.Error("Error updating articles: " + response);
                                        if (!silence)
                                        {
                                            MessageBox.Show("Erro ao actualizar artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                        addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Erro ao actualizar artigos! " + response);
                                    }
                                }

                                // The success box appears only after every batch and every EAN
                                // update is accepted. Batches skipped for having no valid articles
                                // do not count as errors.
                                if (!hasSendErrors && !silence)
                                {
                                    MessageBox.Show("Artigos actualizados com sucesso!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }

                                SmartApp.Logger.Info("UpdateStore finished successfully");
                                // Exit only asks the message loop to end. The method still runs
                                // on, past the break, to the logging and second Exit at the end.
                                Application.Exit();
                            }
                            catch (Exception ex)
                            {
                                // Any exception during query, mapping or sending lands here. This
                                // includes a QuerySQL that fails to run and errors thrown by the
                                // SolusSaaS calls.
                                SmartApp.Logger.Error($"Exception in UpdateStore: {ex}");
                                Console.WriteLine($"Error: {ex}");
                                SmartApp.Engine.DataManager.Events.SingleStatusEnd("timer1");
                                if (!silence)
                                {
                                    MessageBox.Show("Erro ao actualizar artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                addLogFile("Store" + StoreID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Erro ao actualizar artigos! " + ex.Message);
                                Application.Exit();
                            }

                            break;
                    }
                }
                else
                {
                    // An unknown store id is logged but shows no message box and writes no store
                    // log file.
                    SmartApp.Logger.Error("StoreID " + storeID + " not found in settings");
                    Console.WriteLine("StoreID não encontrado");
                }
            }
            catch (Exception ex)
            {
                // Settings that are missing, not JSON or lack a key end the run here, logged.
                SmartApp.Logger.Error($"Exception in UpdateStore: {ex}");
                if (!silence)
                {
                    MessageBox.Show("Erro ao actualizar artigos!", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                addLogFile("Store" + storeID + "_log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - Erro ao actualizar artigos! " + ex.Message);
            }

            // Every path, including an unhandled provider and both catches, reaches this final
            // Exit, which ends the hidden form's message loop.
            SmartApp.Logger.Info("UpdateStore exiting application");
            Application.Exit();
        }

        /// <summary>
        /// Disposes the designer container when there is one, then lets the base Form release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the fixed layout, this wires FormService_Load to Load. Without that line the
        /// sync would never start.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 338);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormService";
            this.ShowInTaskbar = false;
            this.Text = "BravaVan";
            this.Load += new System.EventHandler(this.FormService_Load);
            this.ResumeLayout(false);
        }
    }

}
