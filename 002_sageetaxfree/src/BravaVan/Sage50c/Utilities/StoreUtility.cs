/*
 * Pushes one item's data to every active store set up for an external provider, then records the
 * result. GetStores reads the store list from a JSON setting and passes each active store on as a
 * JSON string. For each store, UpdateItemAsync runs that store's own SQL and maps the result
 * columns into a dynamic payload. It sends the payload, and on success it sends the item's
 * barcodes from GetEansAsync and writes a sync log and a history entry. GetListOfStores is a
 * separate read of the stores table. All database and logging work goes through the ISmartApp
 * given to the constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartFramework.Core;
using SmartFramework.Core.Extensions;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.EF;
using SmartFramework.Sage50c.Helpers;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Interfaces;
using BravaVan.Core.Providers;
using BravaVan.Sage50c.SQL;
using BravaVan.Sage50c.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaVan.Sage50c.Utilities
{
    public class StoreUtility
    {
        ISmartApp SmartApp;

        public StoreUtility(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Returns every row of ConfStores. If the query throws, it logs the exception details and
        /// returns null rather than an empty list, so callers must check for null.
        /// </summary>
        public List<ConfStore> GetListOfStores()
        {
            List<ConfStore> stores = null;

            try
            {
                stores = SmartApp.DTO.Query<ConfStore>(@"SELECT * FROM ConfStores", null, 30);
            }
            catch (Exception ex)
            {
                var msg = "GetListOfWorkstations " +
               "Message: " + ex.Message + ". " +
               "InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". " +
               "StackTrace: " + ex.StackTrace + ".";
                SmartApp.Logger.Error(msg);
            }

            return stores;
        }

        /// <summary>
        /// Reads the single ConfGeneric row keyed by the two text keys and deserializes its
        /// SettingValue JSON. It keeps only the stores whose Active is exactly "1". Each kept store
        /// becomes a row holding its StoreID, its Description looked up in ConfStores, its
        /// Provider, and the whole store object serialized back to JSON. If no row matches, the
        /// table is returned empty.
        /// </summary>
        private DataTable GetStores()
        {
            S50cData22.SQLBuilder sqlBuilder = new S50cData22.SQLBuilder();
            sqlBuilder.TableName = "ConfGeneric";
            sqlBuilder.AddTextKey("Key1", "BravaVan");
            sqlBuilder.AddTextKey("Key2", "Settings");

            S50cData22.DataProvider dataProvider = SmartApp.Engine.DataManager.MainProvider;
            ADODB.Recordset recordset = dataProvider.ExecuteSelect(sqlBuilder);
            DataTable dtStores = new DataTable();
            dtStores.Columns.Add("Id", typeof(string));
            dtStores.Columns.Add("Loja", typeof(string));
            dtStores.Columns.Add("Provider", typeof(string));
            dtStores.Columns.Add("Settings", typeof(string));
            var description = string.Empty;

            // Only the first matching record is read; any later records with the same keys are
            // ignored.
            if (!recordset.EOF)
            {
                var settings = JsonConvert.DeserializeObject<RootObject>(recordset.Fields["SettingValue"].Value.ToString());
                foreach (var item in settings.Stores)
                {
                    if (item.Active == "1")
                    {
                        description = new toSQL(SmartApp).SearchDatabase("ConfStores", new List<toSQL.SQLBuilderTextKey> { new toSQL.SQLBuilderTextKey { Key = "StoreID", Value = item.StoreID } }, "Description");
                        // This JSON string is what UpdateItemAsync parses again. The serialized
                        // property names must therefore match the keys it reads, such as StoreID,
                        // URL, Password and QuerySQL.
                        var strJson = JsonConvert.SerializeObject(item);
                        dtStores.Rows.Add(item.StoreID, description, item.Provider, strJson);
                    }

                }
            }
            recordset.Close();

            return dtStores;
        }

        /// <summary>
        /// Runs the query synchronously and wraps the list in an already completed task. Null
        /// barcodes are filtered out by the SQL itself.
        /// </summary>
        public Task<List<string>> GetEansAsync(string itemId)
        {
            var query = @"SELECT POSItemID FROM POSIdentity WHERE ItemID = @ItemID AND POSItemID IS NOT NULL";
            var payload = new { ItemID = itemId };

            var eans = SmartApp.DTO.Query<string>(query, payload, 30);
            return Task.FromResult(eans);
        }

        /// <summary>
        /// Returns true when every store either had no matching row or answered with responseCode
        /// 200. A non-200 answer sets the result to false but the loop goes on to the next store.
        /// An exception in the try block returns false at once and skips the remaining stores. With
        /// no active stores the result is true.
        /// </summary>
        public async Task<bool> UpdateItemAsync(string itemID)
        {
            SmartApp.Logger.Info($"UpdateItemAsync started for itemID={itemID}");
            var stores = GetStores();
            SmartApp.Logger.Info($"Loaded stores: {stores.Rows.Count}");
            var ok = true;

            for (int i = 0; i < stores.Rows.Count; i++)
            {
                string settings = stores.Rows[i]["Settings"].ToString();
                SmartApp.Logger.Info($"Processing store row {i}, settings length: {settings?.Length}");

                if (!string.IsNullOrEmpty(settings))
                {
                    // These key reads sit outside the try block. A missing key gives a null token
                    // whose ToString call throws out of this method, rather than producing a false
                    // result.
                    var storeJson = JObject.Parse(settings);
                    SmartApp.Logger.Info("Parsed store settings JSON");

                    var storeId = storeJson["StoreID"].ToString();
                    var provider = storeJson["Provider"].ToString();
                    var url = storeJson["URL"].ToString();
                    var url2 = storeJson["URL2"].ToString();
                    var user = storeJson["User"].ToString();
                    var password = CryptoUtility.Decrypt(storeJson["Password"].ToString(), CryptoUtility.GenericKey);
                    var company = storeJson["Company"].ToString();
                    var storeCode = storeJson["StoreCode"].ToString();
                    var active = storeJson["Active"].ToString();
                    var priceLine = storeJson["PriceLine"].ToString();

                    // Doubling single quotes lets the item ID sit inside a quoted SQL literal. For
                    // example, AB'1 becomes 'AB''1'.
                    var safeItemID = itemID?.Replace("'", "''");
                    var querySQL = storeJson["QuerySQL"].ToString();
                    // The stored query may use @ItemID, @PriceLine and @StoreID as text
                    // placeholders. Only the item ID gets quotes; price line and store ID are
                    // pasted in as they are.
                    querySQL = querySQL.Replace("@ItemID", $"'{safeItemID}'");
                    querySQL = querySQL.Replace("@PriceLine", priceLine);
                    querySQL = querySQL.Replace("@StoreID", storeId);
                    // The item filter is always appended. The stored QuerySQL must therefore end
                    // where an AND clause fits and must alias the item table as I.
                    querySQL += $" and I.ItemID = '{safeItemID}'";
                    SmartApp.Logger.Info($"Prepared QuerySQL: {querySQL}");

                    // Each Field maps a result column (Value) to a payload key (Name). For
                    // example, Value "Description" with Name "ITEM_NAME" puts that column under
                    // ITEM_NAME.
                    var fields = storeJson["Fields"].ToObject<List<Field>>();
                    SmartApp.Logger.Info($"Loaded {fields.Count} fields for mapping");

                    IProvider providerMain = new SolusSaaS(url, url2, user, password);

                    dynamic data = new ExpandoObject();
                    try
                    {
                        SmartApp.Logger.Info("Executing mainProvider.Execute(QuerySQL)");
                        int recordsAffected = 0;
                        int options = -1;
                        ADODB.Recordset recordset = SmartApp.Engine.DataManager.MainProvider.Execute(querySQL, ref recordsAffected, ref options);

                        if (!recordset.EOF)
                        {
                            SmartApp.Logger.Info("Recordset not empty, mapping fields");
                            foreach (var f in fields)
                            {
                                // Fields with a blank Name are skipped. Columns that are absent,
                                // null or DBNull leave their key out of the payload, so the
                                // provider receives only the keys that have values.
                                if (!string.IsNullOrWhiteSpace(f.Name))
                                {
                                    // Evitar erro se o campo não existir no resultado da query
                                    object fieldValue = null;
                                    try
                                    {
                                        fieldValue = recordset.Fields[f.Value].Value;
                                    }
                                    catch
                                    {
                                        SmartApp.Logger.Warn($"Field '{f.Value}' not found in result set, skipping mapping.");
                                        continue;
                                    }

                                    if (fieldValue != null && !(fieldValue is DBNull))
                                    {
                                        ((IDictionary<string, object>)data)[f.Name] = fieldValue.ToString();
                                    }
                                }
                            }
                            ((IDictionary<string, object>)data)["SKU"] = itemID;
                            SmartApp.Logger.Info("Sending new item to provider");
                            var response = await providerMain.SendNewItem(company, storeCode, data);
                            SmartApp.Logger.Info($"API response: {response}");

                            // Success is judged by matching this exact JSON text, with no spaces
                            // and the code as a quoted string. Any other response format counts as
                            // a failure.
                            if (response.Contains("\"responseCode\":\"200\""))
                            {
                                SmartApp.Logger.Info("API response indicates success, sending EANs");
                                var eans = await GetEansAsync(itemID);
                                // Barcodes are sent only after the item itself was accepted. The
                                // barcode response is logged but does not change the result.
                                var responseEans = await providerMain.UpdateArticleBarcodes(company, storeCode, itemID, eans);
                                SmartApp.Logger.Info($"EANs API response: {responseEans}");

                                // Key2 takes the store row ID and Value includes data.ITEM_NAME.
                                // The field mapping must produce an ITEM_NAME key, because reading
                                // a missing key on the dynamic payload throws and the catch below
                                // then returns false.
                                var syncLog = new UX_SD_SyncLogs
                                {
                                    Entity = "Item",
                                    EntityID = itemID,
                                    Key1 = "PRICE",
                                    Key2 = stores.Rows[i]["ID"].ToString(),
                                    Value = "Comunicação de Item [" + itemID + " - " + data.ITEM_NAME + "]",
                                    UserAlt = (int)SmartApp.Engine.SystemSettings.User.UserID,
                                    SessionID = (int)SmartApp.Engine.SystemSettings.TillSession.SessionID,
                                    WorkstationID = (int)SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID
                                };

                                new FrameworkHelper(SmartApp).AddSyncLogV2(syncLog);

                                var priceChange = data.SALE_PRICE ?? string.Empty;
                                if (data.SALE_PRICE == null)
                                {
                                    SmartApp.Logger.Warn($"SALE_PRICE is null for item {itemID}, sending empty value");
                                }
                                // update sage history
                                var recordResult = new toSQL(SmartApp).WriteExtraData("Item", itemID, "PRICE", storeId, "Change Price", priceChange);
                                SmartApp.Logger.Info($"WriteExtraData result: {recordResult}");
                            }
                            else
                            {
                                SmartApp.Logger.Warn("API response does not indicate success");
                                ok = false;
                            }
                        }
                        else
                        {
                            SmartApp.Logger.Warn("Recordset is empty, skipping");
                        }
                        // The recordset is closed on both the empty and non-empty paths, but not
                        // when an exception skips to the catch.
                        recordset.Close();
                    }
                    catch (Exception e)
                    {
                        SmartApp.Logger.Error($"Exception in UpdateItemAsync: {e}");
                        Console.WriteLine($"Error: {e}");
                        return false;
                    }
                }
                else
                {
                    // A row without settings is skipped and does not affect the result.
                    SmartApp.Logger.Warn("Settings value is null or empty, skipping row");
                }
            }

            SmartApp.Logger.Info($"UpdateItemAsync finished for itemID={itemID} with result: {ok}");
            return ok;
        }
    }
}
