/*
 * Edits the settings of one store that uses the Solum OnPrem provider. The store is kept as an
 * entry of the Stores list in the JSON held by the ConfGeneric record with Key1 BravaVan and Key2
 * Settings. The constructor fills the price-line list and a default mapping grid, and the Load
 * event then reads the saved store into the text boxes, price line, inactive flag and grid. The
 * grid maps each Solum field name to a column of the article query kept in QuerySQL, and the Valor
 * column offers the columns that query returns, refreshed through UpdateSQL after loading or after
 * the query dialog saves. Save writes the store code into the query and merges the store back into
 * the shared JSON, and FormIsValid is the check a caller can run before that.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ADODB;
using S50cBO22;
using S50cData22;
using S50cUtil22;
using SmartFramework.Core.Models;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Models;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.CSharp.RuntimeBinder;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using BravaVan.Sage50c.Properties;

using Recordset = ADODB.Recordset;
using BravaVan.Core.Interfaces;
using BravaVan.Core.Providers;

namespace BravaVan.Sage50c.Forms.Providers
{
    public partial class FormSolumOnPrem: UserControl
    {

        /// <summary>
        /// Same shape as StoreData, a root object holding the Stores list; the code here reads and
        /// writes through StoreData.
        /// </summary>
        public class StoreDataWrapper
        {
            public List<Store> Stores { get; set; }
        }

        /// <summary>
        /// One store entry of the shared settings JSON. Each string member starts as empty rather
        /// than null, so a store built in code serializes empty strings for members it did not
        /// fill.
        /// </summary>
        public class Store
        {
            /// <summary>
            /// Rows of the mapping grid as saved; LoadData adds them back to gridFields in this
            /// order.
            /// </summary>
            public List<Field> Fields { get; set; }
            /// <summary>
            /// Column list handed to the query dialog by btSQL_Click; Save leaves it as it was on
            /// an existing store and null on a new one.
            /// </summary>
            public string FieldIndex { get; set; }

            public string StoreID { get; set; } = string.Empty;
            public string Provider { get; set; } = string.Empty; // Default value for non-nullable
            public string URL { get; set; } = string.Empty; // Default value for non-nullable
            public string URL2 { get; set; } = string.Empty; // Default value for non-nullable
            public string User { get; set; } = string.Empty; // Default value for non-nullable
            public string Password { get; set; } = string.Empty;  // Default value for non-nullable
            public string Company { get; set; } = string.Empty; // Default value for non-nullable
            public string StoreCode { get; set; } = string.Empty; // Default value for non-nullable
            /// <summary>
            /// "0" for inactive and "1" for active, as Save writes it.
            /// </summary>
            public string Active { get; set; } = string.Empty; // Default value for non-nullable
            /// <summary>
            /// Id of a PriceLine record, taken from the Value of the selected ComboboxItem.
            /// </summary>
            public string PriceLine { get; set; } = string.Empty; // Default value for non-nullable
            public string QuerySQL { get; set; } = string.Empty; // Default value for non-nullable
            // Keeps the members only Solum SaaS stores have (NumberItemsBatch, ScriptsFolder), so
            // saving an OnPrem store leaves the other stores of the shared JSON as they were.
            [JsonExtensionData] public IDictionary<string, JToken> Others { get; set; }
        }
        /// <summary>
        /// One grid row: Name is the Campo cell, and Value is the Valor cell, or an empty string
        /// when that cell was null.
        /// </summary>
        public class Field
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        public class StoreData
        {
            public List<Store> Stores { get; set; }
        }
        public class StoreManager
        {
            /// <summary>
            /// Returns the first store whose StoreID equals storeId by ordinal, case-sensitive
            /// comparison, or null when the JSON is malformed, holds no stores, or has no match.
            /// </summary>
            public Store GetStoreById(string jsonValue, string storeId)
            {
                try
                {
                    StoreData storeData = JsonConvert.DeserializeObject<StoreData>(jsonValue);
                    if (storeData != null && storeData.Stores != null && storeData.Stores.Count > 0)
                    {
                        return storeData.Stores.Find(s => s.StoreID == storeId);
                    }
                }
                catch (JsonException ex)
                {
                    // Only JsonException is caught; the message goes to the console and the method
                    // falls through to return null.
                    Console.WriteLine("Erro ao analisar JSON: " + ex.Message);
                }
                return null;
            }
        }


        /// <summary>
        /// Target row of UpdateDataGridView; it is public so it can be set from outside, and
        /// nothing in this file assigns it.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// Store id from the constructor, read by the Load event to load that store.
        /// </summary>
        private string storeSelected;
        /// <summary>
        /// FieldIndex of the loaded store, passed to FormQuery by btSQL_Click.
        /// </summary>
        private string FieldIndex;
        /// <summary>
        /// Copy of the grid's default cell style taken at Load, put back when the store is made
        /// active again.
        /// </summary>
        private DataGridViewCellStyle defaultCellStyle;
        public ISmartApp SmartApp { get; set; }
        /// <summary>
        /// Current article query: BuildGrid sets the default, LoadData and UpdateSQL replace it,
        /// and Save and btSQL_Click write the store code into it.
        /// </summary>
        private string QuerySQL{ get; set; }

        /// <summary>
        /// Replaces the choices of the Valor column with a blank entry plus newValues and keeps
        /// each row's mapping that is still offered. Values are blanked before the item list
        /// changes, because a combo cell whose value is not among the items makes the grid raise
        /// DataError. For example, a row mapped to PesoBruto keeps it if newValues still lists
        /// PesoBruto, and ends blank if the new query dropped that column.
        /// </summary>
        private void RefreshComboboxGrid(string[] newValues)
        {
            // Salvar os valores selecionados
            var savedValues = new Dictionary<int, string>();

            foreach (DataGridViewRow row in gridFields.Rows)
            {
                if (row.Cells["Valor"] is DataGridViewComboBoxCell comboBoxCell)
                {
                    var rowIndex = row.Index;
                    // Saved by row index; a null value is saved as an empty string.
                    savedValues[rowIndex] = comboBoxCell.Value?.ToString() ?? "";
                }
            }

            // Limpar valores da célula ComboBox nas linhas afetadas
            foreach (DataGridViewRow row in gridFields.Rows)
            {
                row.Cells["Valor"].Value = ""; 
            }

            // Atualizar os itens da coluna do ComboBox
            var comboBoxColumn = gridFields.Columns["Valor"] as DataGridViewComboBoxColumn;
            comboBoxColumn.Items.Clear();
            // The leading empty item lets a row stay unmapped.
            comboBoxColumn.Items.Add("");
            comboBoxColumn.Items.AddRange(newValues);

            // Restaurar os valores salvos
            foreach (var entry in savedValues)
            {
                var rowIndex = entry.Key;
                var value = entry.Value;

                var row = gridFields.Rows[rowIndex];
                var comboBoxCell = (DataGridViewComboBoxCell)row.Cells["Valor"];

                // Verifica se o valor salvo está na lista de novos valores
                if (comboBoxColumn.Items.Contains(value))
                {
                    // A value missing from the new list stays as the empty string set above.
                    comboBoxCell.Value = value;
                }
            }
        }

        /// <summary>
        /// Reads the FieldsQuery array from the DefaultQuerySQL resource JSON; these names are the
        /// Valor choices for the default query.
        /// </summary>
        private string[] GetListOfDefaultComboBoxValues()
        {
            dynamic jsonObject = JsonConvert.DeserializeObject<dynamic>(Resources.DefaultQuerySQL);
            return jsonObject.FieldsQuery.ToObject<string[]>();
        }

        /// <summary>
        /// Resets the grid to the default mapping: a read-only Campo column of Solum field names, a
        /// Valor combo column offering the default column names, the default QuerySQL and the
        /// preset row values. Clearing every column also drops all rows, so calling it again, as
        /// btDefault_Click and LoadData do, does not stack rows.
        /// </summary>
        private void BuildGrid()
        {
            gridFields.Columns.Clear();

            gridFields.Columns.Add("Campo", "Campo");
            gridFields.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;

            DataGridViewComboBoxColumn comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.HeaderText = "Valor";
            comboBoxColumn.Name = "Valor";

            comboBoxColumn.Items.Add(string.Empty);

            GetListOfDefaultComboBoxValues();
            comboBoxColumn.Items.AddRange(GetListOfDefaultComboBoxValues());
            
            gridFields.Columns.Add(comboBoxColumn);

            // 'STORE CODE' is the marker that Save and btSQL_Click replace with the store code.
            // @PriceLine stays in as a placeholder, and GetColumns swaps it for 1 only to read the
            // column names.
            QuerySQL = @"select 
    'STORE CODE' as 'Store_Code',
 I.ItemID as 'ItemID',
        IFG.Description as 'CampoExtra1',
        ISG.Description as 'CampoExtra2',
        ITG.Description as 'CampoExtra3',
        ITN.ShortDescription as 'DescricaoCurta',
        ITN.Description as 'Descricao',
        ISNULL(S.AvailableQty,0) as 'StockDisponivel',
        I.UnitOfSaleID as 'UnidadeDeMedida', 
        I.BarCode as 'CodigoBarras',
        I.GrossWeight as 'PesoBruto',
        S.BinLocation as 'BinLocation',
        round(ITS.TaxIncludedPrice,2) as 'PrecoVendaCIVA',
        Concat(I.MeasureDepth,'x',I.MeasureWidth,'x',I.MeasureLength) as 'AxLxC',
        concat(round(ITS.TaxIncludedPrice/((case when WeightMeasure=0 then 1 else WeightMeasure end*u.UnitOfMeasureConversion)),2),'€/',u.ConversionTo) as 'PrecoCapacidade',
        round(ISNULL((SELECT TOP 1
            CASE WHEN DD.DiscountPriceFlags=16 
                THEN ROUND((SELECT CASE WHEN round(ISP.TaxIncludedPrice,5)=0 THEN ((SELECT round(ISP.TaxIncludedPrice,5) FROM ItemSellingPrices AS ISP WHERE ISP.ItemID=i.ItemID AND ISP.SizeID=0 AND ISP.ColorID=0 AND ISP.PriceLineID=@PriceLine)) ELSE round(ISP.TaxIncludedPrice,5) END FROM ItemSellingPrices AS ISP WHERE ISP.ItemID=i.ItemID AND ISP.SizeID=0 AND ISP.ColorID=0 AND ISP.PriceLineID=@PriceLine)*(1-(Discount1/100)),5)
                WHEN DD.DiscountPriceFlags=1
                THEN ROUND(DEI.TaxIncludedPrice, 2)
                ELSE 0 END  
            FROM DiscountEligibleItem AS DEI 
            INNER JOIN DiscountDefinition AS DD ON DEI.DiscountID=DD.DiscountID AND DD.Inactive=0 
            inner join DiscountStores DS ON DS.DiscountID=dd.DiscountID
            WHERE  CONVERT(char(10), DD.StartDate,126)<=CONVERT(char(10), GETDATE(),126) AND  CONVERT(char(10), DD.EndDate,126)>=CONVERT(char(10), GETDATE(),126) AND DEI.ItemID=i.ItemID and dei.CustomerLevel=0 and ds.StoreID=1 and dd.ScalingMode=0),0),2) as 'PrecoCampanha',
        ISNULL((SELECT TOP 1
            concat('Válido até: ',FORMAT (dd.EndDate, 'dd-MM'))
            FROM DiscountEligibleItem AS DEI 
            INNER JOIN DiscountDefinition AS DD ON DEI.DiscountID=DD.DiscountID AND DD.Inactive=0 
            inner join DiscountStores DS ON DS.DiscountID=dd.DiscountID
            WHERE  CONVERT(char(10), DD.StartDate,126)<=CONVERT(char(10), GETDATE(),126) AND  CONVERT(char(10), DD.EndDate,126)>=CONVERT(char(10), GETDATE(),126) AND (DEI.ItemID=i.ItemID OR DEI.FamilyID=i.FamilyID) and dei.CustomerLevel=0 and ds.StoreID=1 and dd.ScalingMode=0),0) as 'DataFimCampanha',
 
        cast(concat('',isnull(Convert(CHAR(8),ITS.DtAlt,112),0)) as varchar(max)) as 'DataPreco',
        TG.Description as 'IVA',
        concat(isnull(S.ReorderPoint,0),' ') as 'StockMinimo',
        cast(I.LabelIngredients as varchar(max)) as 'Ingredientes'
 
    from item I
    INNER JOIN ItemNames ITN ON I.ItemID=ITN.ItemID and ITN.LanguageID='PTG'
    INNER JOIN ItemFirstGroup IFG ON I.ItemFirstGroupID=IFG.ItemFirstGroupID
    INNER JOIN ItemSecondGroup ISG ON I.ItemSecondGroupID=ISG.ItemSecondGroupID
    INNER JOIN ItemThirdGroup ITG ON I.ItemThirdGroupID=ITG.ItemThirdGroupID
    LEFT JOIN Stock S ON I.ItemID=S.ItemID and WarehouseID=1
    INNER JOIN ItemSellingPrices ITS ON ITS.ItemID=I.ItemID and PriceLineID=@PriceLine and ITS.SizeID=0 and ITS.ColorID=0
    INNER JOIN UnitOfMeasure u ON U.UnitOfMeasureID=I.WeightUnitOfMeasure
    INNER join TaxableGroup TG ON I.TaxableGroupID=TG.TaxableGroupID
    Where ITS.TaxIncludedPrice>0 and i.Discontinued=0";



            // Maps each Solum field name to a query column alias, and an empty value leaves the
            // field unmapped. STORE_CODE stays first because FormIsValid checks row 0.
            var columns = new Dictionary<string, string>
            {
                {"STORE_CODE", "Store_Code"},
                {"ARTICLE_ID", "ItemID"},
                {"BARCODE",	"CodigoBarras"},
                {"ITEM_NAME",	"Descricao"},
                { "ALIAS",	"DescricaoCurta"},
                { "SALE_PRICE",	"PrecoVendaCIVA"},
                { "LIST_PRICE",	""},
                { "UNIT_PRICE",	""},
                { "ORIGIN",	""},
                { "MANUFACTURER",	""},
                { "TYPE",	""},
                { "WEIGHT",	""},
                { "WEIGHT_UNIT",	""},
                { "UNIT_PRICE_UNIT",	""},
                { "UNIT_DIMENSION",	""},
                { "A_MARKER",	""},
                { "R_MARKER",	""},
                { "CATEGORY1",	""},
                { "CATEGORY2",	""},
                { "CATEGORY3",	""},
                { "CATEGORY4",	""},
                { "CATEGORY5",	""},
                { "DISPLAY_TYPE",	""},
                { "DISPLAY_TYPE2",	""},
                { "DISPLAY_TYPE3",	""},
                { "NFC_URL",	""},
                { "ETC_0",	""},
                { "ETC_1",	""},
                { "ETC_2",	""},
                { "ETC_3",	""},
                { "ETC_4",	""},
                { "ETC_5",	""},
                { "ETC_6",	""},
                { "ETC_7",	""},
                { "ETC_8",	""},
                { "ETC_9",	""}
            };

            foreach (var column in columns)
            {
                // Each row starts with its Valor cell set to the alias, which has to be one of the
                // column's items or the grid raises DataError.
                gridFields.Rows.Add(column.Key, column.Value);
            }


            gridFields.Columns["Campo"].Width = 260;
            // Read-only so the field names stay fixed and only the mapping can be edited.
            gridFields.Columns["Campo"].ReadOnly = true;

            gridFields.Columns["Valor"].Width = 190;
            gridFields.Columns["Valor"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// All stores live in the single ConfGeneric record BravaVan/Settings. If that record or
        /// this store is absent, the defaults from the constructor remain.
        /// </summary>
        private void LoadData(string idStore)
        {


            SQLBuilder sqlBuilder = new SQLBuilderClass();
            sqlBuilder.TableName = "ConfGeneric";

            sqlBuilder.AddTextKey("Key1", "BravaVan");
            sqlBuilder.AddTextKey("Key2", "Settings");

            Recordset rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);
            if (!rs.EOF)
            {
                // SettingValue holds the JSON of every store; only the entry for idStore is used
                // here.
                string jsonCompleto = rs.Fields["SettingValue"].Value.ToString();

                StoreManager storeManager = new StoreManager();
                Store storeReceived = storeManager.GetStoreById(jsonCompleto, idStore);

                if (storeReceived != null)
                {
                    string url = storeReceived.URL;
             
                    string company = storeReceived.Company;
                    string storeCode = storeReceived.StoreCode;
                    string active = storeReceived.Active;
                    string priceLine = storeReceived.PriceLine;
                    QuerySQL = storeReceived.QuerySQL;
                    FieldIndex = storeReceived.FieldIndex;

                    URL.Text = url;
                    Company.Text = company;
                    txtStore.Text = storeCode;

                    sqlBuilder = new SQLBuilderClass();
                    sqlBuilder.TableName = "PriceLine";

                    // The saved PriceLine is an id. It is looked up to build the same "id -
                    // description" text that LoadPriceLines gives each item, so the combo shows
                    // that entry; when the id is not found, the bare id is set instead.
                    sqlBuilder.AddTextKey("PriceLineId", priceLine);

                    Recordset priceLineRs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);
                    if (!priceLineRs.EOF)
                    {
                        cbLine.Text = priceLineRs.Fields["PriceLineId"].Value.ToString() + " - " + priceLineRs.Fields["Description"].Value.ToString();
                    }
                    else
                    {
                        cbLine.Text = priceLine;
                    }
                    priceLineRs.Close();

                    // Checking the box fires Inactive_CheckedChanged, which greys out and locks
                    // the inputs.
                    if (active == "0")
                    {
                        Inactive.Checked = true;
                    }

                    // The saved query is run to read its column names, which become the Valor
                    // choices through UpdateSQL before the saved rows are added, so the saved
                    // values match an item.
                    var columns = GetColumns(QuerySQL);

                    var payload = new { QuerySQL = QuerySQL, FieldsQuery = columns, Columnlist = storeReceived.FieldIndex };
                    string json = JsonConvert.SerializeObject(payload);
                    UpdateSQL(json);

                    // The default rows added by the constructor are replaced by the saved ones.
                    gridFields.Rows.Clear();
                    foreach (var field in storeReceived.Fields ?? new List<Field>())
                    {
                        gridFields.Rows.Add(field.Name, field.Value);
                    }

                    // A store saved under another provider falls back to the default grid and
                    // query.
                    if (storeReceived.Provider != "Solum OnPrem")
                    {
                        BuildGrid();
                    }                  

                }
            }
            rs.Close();
        }

        private string[] GetColumns(string querySQL)
        {
            DataProvider provider = SmartApp.Engine.DataManager.MainProvider;
                                    
            querySQL = querySQL.Replace("@ItemID", "'1'");
            querySQL = querySQL.Replace("@PriceLine", "1");
            querySQL = querySQL.Replace("@StoreID", "1");

            int recordsAffected = 0;
            int options = -1;
            // The whole query executes, although only the field names are read.
            Recordset recordSet = provider.Execute(querySQL, ref recordsAffected, ref options);

            var items = new string[recordSet.Fields.Count];
            if (recordSet.Fields.Count > 0)
            {
                for (int i = 0; i < recordSet.Fields.Count; i++)
                {
                    items[i] = recordSet.Fields[i].Name;
                }

                recordSet.Close();
                return items;
            }
            recordSet.Close();
            return null;
        }

        /// <summary>
        /// Writes one store as its own ConfGeneric record with Key1 BravaVan and Key2 the store id,
        /// updating it when the select finds one and inserting it otherwise. Unlike Save, it leaves
        /// the shared Settings record as it is.
        /// </summary>
        private void UpdateStore(string idStore)
        {
            string provider = "Solum OnPrem";
            string url = URL.Text;
            string company = Company.Text;
            string storeCode = txtStore.Text;
            string active = "1";
            // Needs a selected ComboboxItem; LoadPriceLines selects the first one when there is
            // any.
            string priceLine = ((ComboboxItem)cbLine.SelectedItem).Value.ToString();
            

            if (Inactive.Checked == true)
            {
                active = "0";
            }

            List<Field> fieldsArray = new List<Field>();

            foreach (DataGridViewRow row in gridFields.Rows)
            {
                // Rows with a null Campo cell are skipped, and a null Valor cell becomes an empty
                // string.
                if (row.Cells[0].Value != null)
                {
                    string key = row.Cells[0].Value.ToString();
                    string value = row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : "";
                    Field field = new Field { Name = key, Value = value };
                    fieldsArray.Add(field);
                }
            }

            var store = new Store();
            store.StoreID = idStore;
            store.Provider = provider;
            store.Company = company;
            store.StoreCode = storeCode;
            store.Fields = fieldsArray;
            store.Active = active;
            store.PriceLine = priceLine;
            store.QuerySQL = QuerySQL;


            // Serialize the JObject into a JSON string
            string jsonObject = JsonConvert.SerializeObject(store, Newtonsoft.Json.Formatting.Indented);
            // The JSON goes inside a T-SQL string literal, so each single quote is doubled; query
            // text holding 'PTG' is sent as ''PTG'' and stored back as 'PTG'.
            jsonObject = jsonObject.Replace("'", "''");

            SQLBuilder sqlBuilder = new SQLBuilderClass();
            sqlBuilder.TableName = "ConfGeneric";
            sqlBuilder.AddTextKey("Key1", "BravaVan");
            sqlBuilder.AddTextKey("Key2", idStore);
            Recordset rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);

            // The id is quoted the same way before it goes into the statement.
            string safeIdStore = (idStore ?? string.Empty).Replace("'", "''");
            string query = "INSERT INTO ConfGeneric (key1,key2,SettingValue) values ('BravaVan','" + safeIdStore + "','" + jsonObject + "')";
            if (!rs.EOF)
            {
                query = "UPDATE ConfGeneric set SettingValue = '" + jsonObject + "' where Key1 = 'BravaVan' and Key2 = '"+ safeIdStore + "'";
            }
            rs.Close();

            int recordsAffected = 0;
            int options = -1;
            SmartApp.Engine.DataManager.MainProvider.Execute(query, ref recordsAffected, ref options);
        }

        /// <summary>
        /// Adds one ComboboxItem per PriceLine record, with Value the id and Text "id -
        /// description", and selects the first, which the price-line reads in Save and btSQL_Click
        /// depend on.
        /// </summary>
        private void LoadPriceLines()
        {
            SQLBuilder sqlBuilder = new SQLBuilderClass();
            sqlBuilder.TableName = "PriceLine";

            Recordset rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);
            while (!rs.EOF)
            {
                cbLine.Items.Add(new ComboboxItem
                {
                    Value = rs.Fields["PriceLineId"].Value.ToString(),
                    Text = rs.Fields["PriceLineId"].Value.ToString() + " - " + rs.Fields["Description"].Value.ToString()
                });
                rs.MoveNext();
            }
            if (cbLine.Items.Count > 0)
            {
                cbLine.SelectedIndex = 0;
            }
            rs.Close();
        }

        /// <summary>
        /// SmartApp is set before LoadPriceLines reads the database, and BuildGrid needs the
        /// controls that InitializeComponent creates. The saved store is read later, in the Load
        /// event.
        /// </summary>
        public FormSolumOnPrem(string idStore, ISmartApp smartApp)
        {
            SmartApp = smartApp;

            InitializeComponent();
            LoadPriceLines();
            BuildGrid();

            storeSelected = idStore;
            gridFields.KeyUp += new KeyEventHandler(gridFields_KeyUp);
        }

        /// <summary>
        /// Checks in order that row 0, STORE_CODE in the default layout, has a mapping, then that
        /// URL, company and store code are filled. Only the first check shows a message; the others
        /// return false silently.
        /// </summary>
        public bool FormIsValid()
        {
            string url = URL.Text;
            string company = Company.Text;
            string storeCode = txtStore.Text;
            // Convert.ToString turns a null cell into an empty string, so an unset mapping and a
            // blank mapping both fail.
            if (Convert.ToString(gridFields.Rows[0].Cells[1].Value) == "")
            {
                MessageBox.Show("Defina o campo Store_Code na função .", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            if (string.IsNullOrEmpty(url))
                return false;
            if (string.IsNullOrEmpty(company))
                return false;
            if (string.IsNullOrEmpty(storeCode))
                return false;
            
            
            return true;
        }

        /// <summary>
        /// Merges this store into the Stores list of the shared Settings record. An entry with the
        /// same StoreID is updated member by member, any other store is appended, and a missing
        /// record is inserted holding this store alone. The method returns true in every path,
        /// including when the stored JSON deserializes to null and nothing is written.
        /// </summary>
        public bool Save(string idStore)
        {
            string provider = "Solum OnPrem";
            string url = URL.Text;
            string company = Company.Text;
            string storeCode = txtStore.Text;
            string active = "1";
            string priceLine = ((ComboboxItem)cbLine.SelectedItem).Value.ToString();
            

            if (Inactive.Checked == true)
            {
                active = "0";
            }

            List<Field> fieldsArray = new List<Field>();

            foreach (DataGridViewRow row in gridFields.Rows)
            {
                if (row.Cells[0].Value != null)
                {
                    string key = row.Cells[0].Value.ToString();
                    string value = row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : "";
                    Field field = new Field { Name = key, Value = value };
                    fieldsArray.Add(field);
                }
            }

            // The default marker, an empty literal or the code written in by an earlier save is
            // rewritten. For example, store code L01 gives "'L01' as 'Store_Code'".
            string safeStoreCode = txtStore.Text.Replace("'", "''");
            QuerySQL = QuerySQL.Replace("'STORE CODE' as 'Store_Code'", "'" + safeStoreCode + "' as 'Store_Code'");
            QuerySQL = QuerySQL.Replace("'' as 'Store_Code'", "'" + safeStoreCode + "' as 'Store_Code'");
            // Matches a quoted literal, doubled quotes inside included, that stands before as
            // 'Store_Code'. Dollar signs are doubled because Regex.Replace reads $ in the
            // replacement as a substitution, so a code such as A$0 would otherwise insert the
            // whole match.
            QuerySQL = Regex.Replace(QuerySQL, "'(?:[^']|'')*' as 'Store_Code'", "'" + safeStoreCode.Replace("$", "$$") + "' as 'Store_Code'");

            var store = new Store();
            store.StoreID = idStore;
            store.Provider = provider;
            store.URL = url;
            store.Company = company;
            store.StoreCode = storeCode;
            store.Fields = fieldsArray;
            store.Active = active;
            store.PriceLine = priceLine;
            store.QuerySQL = QuerySQL;

            SQLBuilder sqlBuilder = new SQLBuilderClass();
            sqlBuilder.TableName = "ConfGeneric";
            sqlBuilder.AddTextKey("Key1", "BravaVan");
            sqlBuilder.AddTextKey("Key2", "Settings");
            Recordset rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sqlBuilder);


            if (!rs.EOF)
            {
                string jsonCompleto = rs.Fields["SettingValue"].Value.ToString();

                StoreData storeData = JsonConvert.DeserializeObject<StoreData>(jsonCompleto);

                // A record that exists but holds no Stores list gets one, so this store is written.
                if (storeData != null && storeData.Stores == null)
                {
                    storeData.Stores = new List<Store>();
                }
                if (storeData != null && storeData.Stores != null)
                {
                    Store storeToUpdate = null;

                    foreach (var s in storeData.Stores)
                    {
                        // StoreID is compared by ordinal string equality, as in GetStoreById.
                        if (s.StoreID == idStore)
                        {
                            storeToUpdate = s;
                            break;
                        }
                    }

                    if (storeToUpdate != null)
                    {
                        // Only these members are copied, so FieldIndex and the extension data in
                        // Others on the existing entry are written back unchanged.
                        storeToUpdate.Provider = store.Provider;
                        storeToUpdate.URL = store.URL;
                        storeToUpdate.Company = store.Company;
                        storeToUpdate.StoreCode = store.StoreCode;
                        storeToUpdate.Active = store.Active;
                        storeToUpdate.PriceLine = store.PriceLine;
                        storeToUpdate.QuerySQL = store.QuerySQL;
                        storeToUpdate.Fields = store.Fields;

                        jsonCompleto = JsonConvert.SerializeObject(storeData, Newtonsoft.Json.Formatting.Indented);
                        // Same quote doubling as in UpdateStore, here over the JSON of every
                        // store.
                        jsonCompleto = jsonCompleto.Replace("'", "''");

                        string updateQuery = "UPDATE ConfGeneric SET SettingValue = '" + jsonCompleto + "' WHERE Key1 = 'BravaVan' AND Key2 = 'Settings'";

                        int recordsAffected = 0;
                        int options = -1;
                        SmartApp.Engine.DataManager.MainProvider.Execute(updateQuery, ref recordsAffected, ref options);
                    }
                    else
                    {
                        // A new store carries a null FieldIndex and no extension data.
                        storeData.Stores.Add(store);
                        jsonCompleto = JsonConvert.SerializeObject(storeData, Newtonsoft.Json.Formatting.Indented);
                        jsonCompleto = jsonCompleto.Replace("'", "''");

                        string updateQuery = "UPDATE ConfGeneric SET SettingValue = '" + jsonCompleto + "' WHERE Key1 = 'BravaVan' AND Key2 = 'Settings'";

                        int recordsAffected = 0;
                        int options = -1;
                        SmartApp.Engine.DataManager.MainProvider.Execute(updateQuery, ref recordsAffected, ref options);
                    }
                }
            }
            else
            {
                // O registro não existe, fazer a inserção
                string newJson = JsonConvert.SerializeObject(new StoreData { Stores = new List<Store> { store } }, Newtonsoft.Json.Formatting.Indented);
                newJson = newJson.Replace("'", "''");

                // Key2 is Settings here, the same record that LoadData reads.
                string insertQuery = "INSERT INTO ConfGeneric (Key1, Key2, SettingValue) VALUES ('BravaVan', 'Settings', '" + newJson + "')";

                int recordsAffected = 0;
                int options = -1;
                SmartApp.Engine.DataManager.MainProvider.Execute(insertQuery, ref recordsAffected, ref options);
            }
            rs.Close();

            return true;
        }
        private void Details1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// The cell style is copied before LoadData because loading an inactive store checks
        /// Inactive, and making the store active again later restores this copy.
        /// </summary>
        private void FormSolum_Load(object sender, EventArgs e)
        {
            defaultCellStyle = new DataGridViewCellStyle(gridFields.DefaultCellStyle);
            defaultCellStyle.BackColor = gridFields.DefaultCellStyle.BackColor;

            LoadData(storeSelected);
        }

        /// <summary>
        /// Writes the text into the Valor cell of selectedRow; nothing happens while selectedRow is
        /// null.
        /// </summary>
        private void UpdateDataGridView(string newTextSqlValue)
        {
            if (selectedRow != null)
            {
                selectedRow.Cells[1].Value = newTextSqlValue;
            }
        }

        /// <summary>
        /// Takes a JSON object with QuerySQL and FieldsQuery, as built in LoadData or passed by the
        /// SaveButtonClicked event of FormQuery. It stores the query and refreshes the Valor
        /// choices with the field list, and other members such as Columnlist are ignored.
        /// </summary>
        private void UpdateSQL(string jsonValues)
        {
            dynamic jsonObject = JsonConvert.DeserializeObject<dynamic>(jsonValues);

            string sqlQuery = jsonObject.QuerySQL;
            string[] itemsArray = jsonObject.FieldsQuery.ToObject<string[]>();

            QuerySQL = sqlQuery;
            RefreshComboboxGrid(itemsArray);
        }


        /// <summary>
        /// Greys out and locks the inputs while the store is inactive and restores them when the
        /// box is unchecked. The CellFormatting handler is added on each check and removed on each
        /// uncheck, so toggling keeps at most one subscription.
        /// </summary>
        private void Inactive_CheckedChanged(object sender, EventArgs e)
        {
            URL.Enabled = !Inactive.Checked;
            Company.Enabled = !Inactive.Checked;
            txtStore.Enabled = !Inactive.Checked;
            gridFields.Enabled = !Inactive.Checked;

            if (Inactive.Checked == true)
            {
                buttonTest.Enabled = false;
                gridFields.Enabled = false;
                cbLine.Enabled = false;

                gridFields.BackColor = System.Drawing.SystemColors.ControlLight;
                gridFields.ForeColor = System.Drawing.SystemColors.GrayText;
                gridFields.ReadOnly = true;
                gridFields.Font = new Font(gridFields.Font, FontStyle.Italic);

                gridFields.CellFormatting += GridFields_CellFormatting;
            }
            else
            {
                buttonTest.Enabled = true;
                gridFields.Enabled = true;
                cbLine.Enabled = true;
                gridFields.BackColor = System.Drawing.SystemColors.Window;
                gridFields.ForeColor = System.Drawing.SystemColors.ControlText;
                gridFields.ReadOnly = false;
                gridFields.BackgroundColor = System.Drawing.SystemColors.Window;
                gridFields.Font = new Font(gridFields.Font, FontStyle.Regular);

                gridFields.CellFormatting -= GridFields_CellFormatting;
                // Restores the copy taken in FormSolum_Load.
                gridFields.DefaultCellStyle = defaultCellStyle;
            }
        }
        /// <summary>
        /// Paints each data cell light grey while the store is inactive; negative indexes are
        /// header cells and are left alone.
        /// </summary>
        private void GridFields_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                e.CellStyle.BackColor = Color.LightGray;
            }
        }
        /// <summary>
        /// Writes the store code into the marker or an empty literal and opens the query dialog
        /// with the price line, query and FieldIndex. When the dialog saves, UpdateSQL takes its
        /// JSON and refreshes QuerySQL and the Valor choices. Unlike Save, this does not replace a
        /// code already written in.
        /// </summary>
        private void btSQL_Click(object sender, EventArgs e)
        {
            string priceLine = ((ComboboxItem)cbLine.SelectedItem).Value.ToString();
            string safeStoreCode = txtStore.Text.Replace("'", "''");
            QuerySQL = QuerySQL.Replace("'STORE CODE' as 'Store_Code'", "'" + safeStoreCode + "' as 'Store_Code'");
            QuerySQL = QuerySQL.Replace("'' as 'Store_Code'", "'" + safeStoreCode + "' as 'Store_Code'");

            using (var formQuery = new FormQuery(priceLine, QuerySQL, FieldIndex, SmartApp))
            {
                formQuery.SaveButtonClicked += UpdateSQL;

                formQuery.ShowDialog();
            }
        }

        /// <summary>
        /// After confirmation, BuildGrid replaces the current mapping and query with the defaults;
        /// nothing is stored until Save runs.
        /// </summary>
        private void btDefault_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Deseja recarregar os valores padrão?", "BravaVan", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                BuildGrid();
            }
        }

        /// <summary>
        /// Handling the event keeps the grid from showing its own error dialog, for instance when a
        /// Valor value is not among the items; the message is read and discarded.
        /// </summary>
        private void gridFields_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            string strError = e.Exception.Message;
        }

        private void gridFields_CellContentClick_1(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void gridFields_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Delete clears the Valor cell of the first selected row and leaves Campo intact, which
        /// unmaps that field. SelectedRows only fills when whole rows are selected, as by clicking
        /// row headers, and the local selectedRow hides the field of the same name.
        /// </summary>
        private void gridFields_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && gridFields.SelectedRows.Count > 0)
            {
                DataGridViewRow selectedRow = gridFields.SelectedRows[0];
                int columnIndex = 1;
                selectedRow.Cells[columnIndex].Value = null;
            }
        }



        /// <summary>
        /// Builds a SolusOnPrem client from the URL text with empty strings for the other arguments
        /// and asks for a token. A first item of "ERROR" is reported as a failed connection, and
        /// any other value counts as success.
        /// </summary>
        private async void buttonTest_Click(object sender, EventArgs e)
        {
            IProvider solus = new SolusOnPrem(URL.Text, "", "", "");
            (string, string) result = await solus.GetToken();

            string token = result.Item1;

            if (token == "ERROR")
            {
                MessageBox.Show("Erro ao conectar o serviço Solum OnPrem. Verifique a URL.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("URL testada com sucesso.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
