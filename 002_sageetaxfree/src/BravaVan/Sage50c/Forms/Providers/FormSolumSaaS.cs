/*
 * A WinForms user control that edits one store's connection settings and label-field map, and
 * stores them as JSON in Sage 50c's ConfGeneric table. The constructor fills the price-line list,
 * styles the grid and seeds a default map. The Load event then runs LoadData, which finds the
 * store in the shared settings record and overwrites the inputs, the query and the grid rows. The
 * "Valor" dropdown offers column names of a SQL query, refreshed from the stored query at load and
 * from FormQuery when its save fires. Save merges the edited store back into that record, and the
 * test button rebuilds the grid from field names returned by the remote service. The fields
 * QuerySQL, FieldIndex and store carry state between these steps.
 */
using Newtonsoft.Json;
using S50cData22;
using SmartFramework.Core.Models;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.Interfaces;
using BravaVan.Core.Helpers;
using BravaVan.Core.Interfaces;
using BravaVan.Core.Providers;
using BravaVan.Sage50c.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace BravaVan.Sage50c.Forms.Providers
{
    /// <summary>
    /// Hosts the settings UI plus the nested JSON model types (StoreData, Store, Field) and
    /// StoreManager, which are used to read and write the shared settings record.
    /// </summary>
    public class FormSolumSaaS : UserControl
    {
        /// <summary>
        /// Row whose second ("Valor") cell UpdateDataGridView overwrites; while it is null that
        /// call changes nothing.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// Host application handle; every database read and write goes through
        /// SmartApp.Engine.DataManager.MainProvider, so it must be set before LoadPriceLines runs,
        /// which is why the constructor assigns it first.
        /// </summary>
        public ISmartApp SmartApp { get; set; }
        /// <summary>
        /// Store id given to the constructor and held until FormSolum_Load passes it to LoadData.
        /// </summary>
        private string storeSelected;
        /// <summary>
        /// Store found by the last LoadData; stays null when no settings record or no matching id
        /// exists, and BuildGridFromFields then restores no saved values.
        /// </summary>
        private Store store;
        /// <summary>
        /// Query whose result column names feed the "Valor" dropdown; BuildGrid sets the built-in
        /// query, LoadData and UpdateSQL replace it, and Save writes it back unchanged.
        /// </summary>
        private string QuerySQL { get; set; }
        /// <summary>
        /// Carried from the loaded store or from FormQuery into Save; nothing in this control reads
        /// or edits it otherwise.
        /// </summary>
        private string FieldIndex;
        /// <summary>
        /// Copy of the grid's cell style taken at load, reassigned when Inactive is unticked.
        /// </summary>
        private DataGridViewCellStyle defaultCellStyle;

        /// <summary>
        /// Replaces the "Valor" choices with "" plus newValues while keeping each row's pick if it
        /// is still offered; newValues must not be null, because AddRange throws on null. Example:
        /// rows holding "ItemID" and "PesoBruto" with newValues ["ItemID","Descricao"] end as
        /// "ItemID" and "".
        /// </summary>
        private void RefreshComboboxGrid(string[] newValues)
        {
            //Guarda o valor atual da coluna "Valor" antes de alterar as opções do combobox
            var currentValues = new Dictionary<int, string>();
            foreach (DataGridViewRow row in gridFields.Rows)
            {
                // Only combobox cells are recorded; the "Valor" column is built as a
                // DataGridViewComboBoxColumn by both BuildGrid and BuildGridFromFields.
                if (row.Cells["Valor"] is DataGridViewComboBoxCell cell)
                {
                    int rowIndex = row.Index;
                    // A null cell value is kept as "", which the restore loop below puts back as
                    // blank.
                    string currentValue = cell.Value?.ToString() ?? "";
                    currentValues[rowIndex] = currentValue;
                }
            }

            //Limpar os valores da coluna "Valor" em gridFields antes de atualizar as opções
            foreach (DataGridViewRow row in gridFields.Rows)
            {
                // Blanking every cell before the item list changes keeps a cell from holding a
                // value the list no longer has while the options are swapped.
                row.Cells["Valor"].Value = "";
            }

            //Obtem a coluna do combobox
            var comboBoxColumn = gridFields.Columns["Valor"] as DataGridViewComboBoxColumn;

            //Atualiza as opções do combobox
            comboBoxColumn.Items.Clear();
            // The empty choice goes first so that "" stays a valid value for rows left unmapped.
            comboBoxColumn.Items.Add("");
            comboBoxColumn.Items.AddRange(newValues);

            //Restaura os valores originais das células que ainda têm opções válidas
            foreach (var item in currentValues)
            {
                int rowIndex = item.Key;
                string savedValue = item.Value;

                var cell = (DataGridViewComboBoxCell)gridFields.Rows[rowIndex].Cells["Valor"];
                // A saved value missing from the new list stays blank; "" is always listed, so
                // blank rows stay blank.
                if (comboBoxColumn.Items.Contains(savedValue))
                {
                    cell.Value = savedValue;
                }
            }
        }

        /// <summary>
        /// Parses the DefaultQuerySQL resource as JSON and returns its FieldsQuery array, the same
        /// property UpdateSQL reads from FormQuery's payload; both grid builders use it as the
        /// dropdown's starting choices.
        /// </summary>
        private string[] GetListOfDefaultComboBoxValues()
        {
            dynamic json = JsonConvert.DeserializeObject(Resources.DefaultQuerySQL);
            return json.FieldsQuery.ToObject<string[]>();
        }

        //Preenche a configuração inicial com os campos do mapa a associar
        private void BuildGrid()
        {
            //Campo
            gridFields.Columns.Clear();
            // BuildGrid rebuilds both columns, resets QuerySQL to the built-in query and seeds one
            // row per fixed label field, several mapped to column aliases of that query (ITEM_ID
            // and SKU both to "ItemID"). The dropdown items come from the resource, not from the
            // new query's columns, so they match only as far as the resource lists those aliases.
            gridFields.Columns.Add("Campo", "Campo");

            // The constructor calls ApplyStyle_DataGridView before BuildGrid, so this WhiteSmoke
            // replaces the alternating colour set there.
            gridFields.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;

            //Configurar coluna "Valores Possíveis"
            var comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.HeaderText = "Valor";
            comboBoxColumn.Name = "Valor";
            comboBoxColumn.Items.Add(string.Empty); // Opção vazia
            comboBoxColumn.Items.AddRange(GetListOfDefaultComboBoxValues());
            comboBoxColumn.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Regular);
            gridFields.Columns.Add(comboBoxColumn);

            //preencher os dados iniciais da QuerySQL
            QuerySQL = "select \r\n        I.ItemID as 'ItemID',\r\n        IFG.Description as 'CampoExtra1',\r\n        ISG.Description as 'CampoExtra2',\r\n        ITG.Description as 'CampoExtra3',\r\n        ITN.ShortDescription as 'DescricaoCurta',\r\n        ITN.Description as 'Descricao',\r\n        ISNULL(S.AvailableQty,0) as 'StockDisponivel',\r\n        I.UnitOfSaleID as 'UnidadeDeMedida', \r\n        I.BarCode as 'CodigoBarras',\r\n        I.GrossWeight as 'PesoBruto',\r\n        S.BinLocation as 'BinLocation',\r\n        round(ITS.TaxIncludedPrice,2) as 'PrecoVendaCIVA',\r\n        Concat(I.MeasureDepth,'x',I.MeasureWidth,'x',I.MeasureLength) as 'AxLxC',\r\n        concat(round(ITS.TaxIncludedPrice/((case when WeightMeasure=0 then 1 else WeightMeasure end*u.UnitOfMeasureConversion)),2),'€/',u.ConversionTo) as 'PrecoCapacidade',\r\n        round(ISNULL((SELECT TOP 1\r\n            CASE WHEN DD.DiscountPriceFlags=16 \r\n                THEN ROUND((SELECT CASE WHEN round(ISP.TaxIncludedPrice,5)=0 THEN ((SELECT round(ISP.TaxIncludedPrice,5) FROM ItemSellingPrices AS ISP WHERE ISP.ItemID=i.ItemID AND ISP.SizeID=0 AND ISP.ColorID=0 AND ISP.PriceLineID=@PriceLine)) ELSE round(ISP.TaxIncludedPrice,5) END FROM ItemSellingPrices AS ISP WHERE ISP.ItemID=i.ItemID AND ISP.SizeID=0 AND ISP.ColorID=0 AND ISP.PriceLineID=@PriceLine)*(1-(Discount1/100)),5)\r\n                WHEN DD.DiscountPriceFlags=1\r\n                THEN ROUND(DEI.TaxIncludedPrice, 2)\r\n                ELSE 0 END  \r\n            FROM DiscountEligibleItem AS DEI \r\n            INNER JOIN DiscountDefinition AS DD ON DEI.DiscountID=DD.DiscountID AND DD.Inactive=0 \r\n            inner join DiscountStores DS ON DS.DiscountID=dd.DiscountID\r\n            WHERE  CONVERT(char(10), DD.StartDate,126)<=CONVERT(char(10), GETDATE(),126) AND  CONVERT(char(10), DD.EndDate,126)>=CONVERT(char(10), GETDATE(),126) AND DEI.ItemID=i.ItemID and dei.CustomerLevel=0 and ds.StoreID=1 and dd.ScalingMode=0),0),2) as 'PrecoCampanha',\r\n        ISNULL((SELECT TOP 1\r\n            concat('Válido até: ',FORMAT (dd.EndDate, 'dd-MM'))\r\n            FROM DiscountEligibleItem AS DEI \r\n            INNER JOIN DiscountDefinition AS DD ON DEI.DiscountID=DD.DiscountID AND DD.Inactive=0 \r\n            inner join DiscountStores DS ON DS.DiscountID=dd.DiscountID\r\n            WHERE  CONVERT(char(10), DD.StartDate,126)<=CONVERT(char(10), GETDATE(),126) AND  CONVERT(char(10), DD.EndDate,126)>=CONVERT(char(10), GETDATE(),126) AND (DEI.ItemID=i.ItemID OR DEI.FamilyID=i.FamilyID) and dei.CustomerLevel=0 and ds.StoreID=1 and dd.ScalingMode=0),0) as 'DataFimCampanha',\r\n \r\n        cast(concat('',isnull(Convert(CHAR(8),ITS.DtAlt,112),0)) as varchar(max)) as 'DataPreco',\r\n        TG.Description as 'IVA',\r\n        concat(isnull(S.ReorderPoint,0),' ') as 'StockMinimo',\r\n        cast(I.LabelIngredients as varchar(max)) as 'Ingredientes'\r\n \r\n    from item I\r\n    INNER JOIN ItemNames ITN ON I.ItemID=ITN.ItemID and ITN.LanguageID='PTG'\r\n    INNER JOIN ItemFirstGroup IFG ON I.ItemFirstGroupID=IFG.ItemFirstGroupID\r\n    INNER JOIN ItemSecondGroup ISG ON I.ItemSecondGroupID=ISG.ItemSecondGroupID\r\n    INNER JOIN ItemThirdGroup ITG ON I.ItemThirdGroupID=ITG.ItemThirdGroupID\r\n    LEFT JOIN Stock S ON I.ItemID=S.ItemID and WarehouseID=1\r\n    INNER JOIN ItemSellingPrices ITS ON ITS.ItemID=I.ItemID and PriceLineID=@PriceLine and ITS.SizeID=0 and ITS.ColorID=0\r\n    INNER JOIN UnitOfMeasure u ON U.UnitOfMeasureID=I.WeightUnitOfMeasure\r\n    INNER join TaxableGroup TG ON I.TaxableGroupID=TG.TaxableGroupID\r\n    Where ITS.TaxIncludedPrice>0 and i.Discontinued=0";

            //preencher manualmente o gridview
            var fields = new Dictionary<string, string>
            {
                { "ITEM_ID","ItemID" },
                { "ITEM_NAME", "DescricaoCurta" },
                { "ITEM_DESCRIPTION", "Descricao" },
                { "BARCODE", "CodigoBarras" },
                { "SALE_PRICE", "PrecoVendaCIVA" },
                { "WEIGHT", ""},
                { "AISLE_LOCATION", ""},
                { "COUNTRY_OF_ORIGIN", ""},
                { "SKU", "ItemID"},
                { "LIST_PRICE", ""},
                {"CLEARANCE_PRICE", ""},
                {"UNIT_PRICE", ""},
                {"UNIT_PRICE_UNIT", ""},
                {"PACK_QUANTITY", ""},
                {"WEIGHT_UNIT", ""},
                {"DEPARTMENT", ""},
                {"MANUFACTURER",""},
                {"ITEM_DIMENSIONS",""},
                {"BRAND", ""},
                {"MODEL", ""},
                {"COLOR", ""},
                {"INVENTORY", ""},
                {"START_DATE", ""},
                {"END_DATE", ""},
                {"LANGUAGE", ""},
                { "CATEGORY_01", ""},
                { "CATEGORY_02", ""},
                { "CATEGORY_03", ""},
                { "MISC_01", ""},
                { "MISC_02", ""},
                { "MISC_03", ""},
                { "DISPLAY_PAGE_1", ""},
                { "DISPLAY_PAGE_2", ""},
                { "DISPLAY_PAGE_3", ""},
                { "DISPLAY_PAGE_4", ""},
                { "DISPLAY_PAGE_5", ""},
                { "DISPLAY_PAGE_6", ""},
                { "DISPLAY_PAGE_7", ""},
                { "NFC_DATA", "" }

            };

            // Each pair becomes a row of field name and preset column; a preset not among the
            // dropdown Items raises the grid's DataError, which gridFields_DataError handles.
            foreach (var field in fields)
            {
                gridFields.Rows.Add(field.Key, field.Value);
            }

            //Ajustar largura das colunas
            gridFields.Columns["Campo"].Width = 260;
            // Field names are fixed labels the user maps; only "Valor" is editable.
            gridFields.Columns["Campo"].ReadOnly = true;
            gridFields.Columns["Valor"].Width = 190;
            // Fill lets "Valor" take the width left after the 260 px "Campo" column.
            gridFields.Columns["Valor"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

        }

        /// <summary>
        /// Rebuilds the grid with one row per name from the remote service, then overlays values
        /// saved in store by matching names. QuerySQL is left as is, and the dropdown goes back to
        /// the resource defaults. Example: remote ["ITEM_ID","PRICE"] with a saved ITEM_ID =
        /// "ItemID" gives rows ITEM_ID/"ItemID" and PRICE/"".
        /// </summary>
        private void BuildGridFromFields(List<string> solumFields)
        {
            // Limpar qualquer conteúdo anterior
            gridFields.Columns.Clear();
            // Rows are cleared as well as columns, so nothing from the previous map survives.
            gridFields.Rows.Clear();

            // Configurar a coluna Campo
            gridFields.Columns.Add("Campo", "Campo");
            gridFields.Columns["Campo"].Width = 260;
            gridFields.Columns["Campo"].ReadOnly = true;

            gridFields.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;

            // Configurar a coluna Valor
            var comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.HeaderText = "Valor";
            comboBoxColumn.Name = "Valor";
            comboBoxColumn.Width = 190;
            comboBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            comboBoxColumn.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Regular);
            // Optionally add default items
            comboBoxColumn.Items.Add(string.Empty); // Opção vazia
            comboBoxColumn.Items.AddRange(GetListOfDefaultComboBoxValues());
            gridFields.Columns.Add(comboBoxColumn);

            // Preencher os campos com os dados da resposta
            foreach (var field in solumFields)
            {
                // Adiciona os campos à grid
                gridFields.Rows.Add(field, string.Empty);
            }

            //Preenche a grid com os Values salvos anteriormente. 
            if (store != null)
            {
                // With no saved fields every row keeps the "" added above.
                if (store.Fields != null && store.Fields.Any())
                {
                    // Saved names missing from the remote list are dropped from the grid, and so
                    // from the next Save.
                    foreach (var field in store.Fields)
                    {
                        string name = field.Name;
                        string value = field.Value;

                        // Encontra a linha no gridFields onde o campo corresponde e atualiza o valor da combobox
                        foreach (DataGridViewRow row in gridFields.Rows)
                        {
                            // Verifica se o campo encontrado na grid corresponde ao campo JSON
                            if (row.Cells["Campo"].Value != null && row.Cells["Campo"].Value.ToString() == name)
                            {
                                row.Cells["Valor"].Value = value;
                                // Only the first row with that name gets the value.
                                break;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Reads the shared record (Key1 "BravaVan", Key2 "Settings"), picks the store with this id
        /// and pushes its values into the controls, query and grid. With no record or no match, the
        /// constructor's defaults stay and store remains null.
        /// </summary>
        private void LoadData(string idStore)
        {
            SQLBuilder sql = new SQLBuilder();
            sql.TableName = "ConfGeneric";
            sql.AddTextKey("Key1", "BravaVan");
            sql.AddTextKey("Key2", "Settings");

            // The recordset is positioned on its first row; EOF means the settings record does not
            // exist yet.
            var signConfig = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sql);
            if (!signConfig.EOF)
            {
                string jsonvalue = signConfig.Fields["SettingValue"].Value.ToString();

                // Lê o valor do JSON
                var storeManager = new StoreManager();
                // Returns null for malformed JSON, an empty Stores list or an id not present.
                store = storeManager.GetStoreById(jsonvalue, idStore);

                // Atualizar os campos do formulário com os valores
                if (store != null)
                {

                    var loginUrl = store.URL;
                    var articlesUrl = store.URL2;
                    var user = store.User;
                    var encryptedPassword = store.Password;
                    var company = store.Company;
                    var storeCode = store.StoreCode;
                    var active = store.Active;
                    var priceLine = store.PriceLine;
                    var scriptsFolderPath = store.ScriptsFolder;
                    var numberItemsBatch = store.NumberItemsBatch;
                    this.QuerySQL = store.QuerySQL;

                    URL.Text = loginUrl;
                    URL2.Text = articlesUrl;
                    User.Text = user;
                    // The password is stored encrypted with CryptoUtility.GenericKey and shown
                    // decrypted; Save encrypts it again.
                    Password.Text = CryptoUtility.Decrypt(encryptedPassword, CryptoUtility.GenericKey);
                    Company.Text = company;
                    txtStore.Text = storeCode;
                    scriptsFolder.PathSelected = scriptsFolderPath;
                    // The designer sets no bounds, so this NumericUpDown keeps its default range
                    // of 0 to 100, and setting Value outside it throws
                    // ArgumentOutOfRangeException.
                    NudNumberItemsBatch.Value = numberItemsBatch;
                    // Set here and again by UpdateSQL below from the same store value.
                    FieldIndex = store.FieldIndex;

                    SQLBuilder priceLineSql = new SQLBuilder();
                    priceLineSql.TableName = "PriceLine";
                    // Looks up the description so the combo text matches the "id - description"
                    // Text that LoadPriceLines gives each item.
                    priceLineSql.AddTextKey("PriceLineId", priceLine);
                    var priceLineSelected = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(priceLineSql);
                    if (!priceLineSelected.EOF)
                    {
                        // cbLine is a DropDownList, so assigning Text selects the item whose
                        // display text equals it rather than typing free text.
                        cbLine.Text = priceLineSelected.Fields["PriceLineId"].Value.ToString() + " - " + priceLineSelected.Fields["Description"].Value.ToString();
                    }
                    else
                    {
                        // Without a matching PriceLine row the raw id is assigned instead.
                        cbLine.Text = priceLine;
                    }
                    priceLineSelected.Close();

                    // Active "0" means active, the value Save writes when the box is ticked.
                    // Ticking it here also fires Inactive_CheckedChanged, which disables the
                    // inputs.
                    if (active == "0")
                    {
                        Inactive.Checked = true;
                    }

                    //Preencher o mapa de campos na grid
                    var columns = GetColumns(QuerySQL);
                    // Packs the values into the same JSON shape FormQuery hands to UpdateSQL, so
                    // one parser serves both paths.
                    var jsonValues = JsonConvert.SerializeObject(new { QuerySQL = store.QuerySQL, FieldsQuery = columns, FieldIndex = store.FieldIndex });
                    // At this point the dropdown is refreshed against the rows BuildGrid seeded;
                    // those rows are replaced just below.
                    UpdateSQL(jsonValues);

                    //Preenche a grid a partir do json
                    gridFields.Rows.Clear();
                    // A store saved without Fields yields an empty grid.
                    foreach (var field in store.Fields ?? new List<Field>())
                    {
                        // Saved values go in as text; one not offered by the refreshed dropdown
                        // raises DataError on display.
                        gridFields.Rows.Add(field.Name, field.Value);
                    }

                    // For stores of any other provider the saved rows and the stored query are
                    // discarded: BuildGrid reseeds the defaults and resets QuerySQL to the
                    // built-in query.
                    if (store.Provider != "Solum SaaS")
                        BuildGrid();
                }
            }
            // Closed on every path, including when no record was found.
            signConfig.Close();
        }

        /// <summary>
        /// Returns the result column names of querySQL in SELECT order, or null when the result has
        /// no fields. The whole query is executed only to read its shape; with the built-in query
        /// the list starts "ItemID", "CampoExtra1", "CampoExtra2".
        /// </summary>
        private string[] GetColumns(string querySQL)
        {
            S50cData22.DataProvider provider = this.SmartApp.Engine.DataManager.MainProvider;

            // Preencher variaveis
            querySQL = querySQL.Replace("@ItemID", "'1'");
            querySQL = querySQL.Replace("@PriceLine", "1");
            querySQL = querySQL.Replace("@StoreID", "1");

            int recordsAffected = 0;
            int commandType = -1;

            var recordset = provider.Execute(querySQL, ref recordsAffected, ref commandType);

            // Sized to the field count, so the array holds every column name.
            var columns = new string[recordset.Fields.Count];

            if (recordset.Fields.Count > 0)
            {
                for (int i = 0; i < recordset.Fields.Count; i++)
                {
                    columns[i] = recordset.Fields[i].Name;
                }
                // Closed before each return.
                recordset.Close();
                return columns;
            }

            recordset.Close();
            return null;
        }

        /// <summary>
        /// Serializes the form into a Store and writes it as its own ConfGeneric row keyed Key1
        /// "BravaVan" and Key2 = idStore, updating that row if present and inserting otherwise.
        /// Unlike Save, it never touches the shared "Settings" record, and FieldIndex is not set,
        /// so it serializes as "".
        /// </summary>
        private void UpdateStore(string idStore)
        {
            var provider = "Solum SaaS";
            var loginUrl = URL.Text;
            var articlesUrl = URL2.Text;
            var user = User.Text;
            var encryptedPassword = CryptoUtility.Encrypt(Password.Text, CryptoUtility.GenericKey);
            var company = Company.Text;
            var storeCode = txtStore.Text;
            var active = "1";
            // Needs a selected price line; with none, SelectedItem is null and this line throws
            // NullReferenceException.
            var priceLine = ((ComboboxItem)cbLine.SelectedItem).Value.ToString();

            // A ticked Inactive box is stored as "0", otherwise "1".
            if (Inactive.Checked == true)
            {
                active = "0";
            }

            //Obtem todos os Fields do grid
            var fields = new List<Field>();
            foreach (DataGridViewRow row in gridFields.Rows)
            {
                // Rows without a field name are skipped; a null "Valor" is saved as "".
                if (row.Cells[0].Value != null)
                {
                    var nameCell = row.Cells[0].Value.ToString();
                    var valueCell = row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : "";

                    var field = new Field()
                    {
                        Name = nameCell,
                        Value = valueCell
                    };
                    fields.Add(field);
                }
            }

            var jsonValues = JsonConvert.SerializeObject(new Store()
            {
                StoreID = idStore,
                Provider = provider,
                URL = loginUrl,
                URL2 = articlesUrl,
                User = user,
                Password = encryptedPassword,
                Company = company,
                StoreCode = storeCode,
                Fields = fields,
                Active = active,
                PriceLine = priceLine,
                QuerySQL = this.QuerySQL,
                NumberItemsBatch = (int)NudNumberItemsBatch.Value,
                ScriptsFolder = scriptsFolder.PathSelected.ToString()
            }, Formatting.Indented);

            // Single quotes are doubled because the JSON is pasted into a SQL string literal; a'b
            // becomes a''b.
            jsonValues = jsonValues.Replace("'", "''");
            var safeIdStore = (idStore ?? string.Empty).Replace("'", "''");

            SQLBuilder sql = new SQLBuilder();
            sql.TableName = "ConfGeneric";
            sql.AddTextKey("Key1", "BravaVan");
            // The lookup uses idStore as given, while the SQL text below uses the quote-doubled
            // copy.
            sql.AddTextKey("Key2", idStore);

            var signConfig = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sql);
            var mainProvider = SmartApp.Engine.DataManager.MainProvider;
            string saveSql = "INSERT INTO ConfGeneric (key1,key2,SettingValue) values ('BravaVan','" + safeIdStore + "','" + jsonValues + "')";
            // A found row means UPDATE; otherwise the INSERT built above is kept.
            if (!signConfig.EOF)
            {
                saveSql = "UPDATE ConfGeneric set SettingValue = '" + jsonValues + "' where Key1 = 'BravaVan' and Key2 = '" + safeIdStore + "'";
            }
            signConfig.Close();
            // The recordset is closed before the write is executed.
            mainProvider.Execute(saveSql, 0, -1);
        }

        /// <summary>
        /// Adds one ComboboxItem per PriceLine row, with Value the id and Text "id - description",
        /// then selects the first. LoadData later overrides the selection by text.
        /// </summary>
        private void LoadPriceLines()
        {
            SQLBuilder sql = new SQLBuilder();
            sql.TableName = "PriceLine";
            var priceLines = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sql);

            while (!priceLines.EOF)
            {
                cbLine.Items.Add(new ComboboxItem { Value = priceLines.Fields["PriceLineId"].Value.ToString(), Text = priceLines.Fields["PriceLineId"].Value.ToString() + " - " + priceLines.Fields["Description"].Value.ToString() });
                priceLines.MoveNext();
            }
            // An empty PriceLine table leaves nothing selected, and the SelectedItem casts in Save
            // and btSQL_Click then throw.
            if (cbLine.Items.Count > 0) { cbLine.SelectedIndex = 0; }
            priceLines.Close();
        }

        private IContainer components = null;

        /// <summary>
        /// Standard designer disposal; components is disposed only when it is non-null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 156 px details panel docked on top and the grid docked left below it.
        /// It prefills both URL boxes with default endpoints, hides the scripts folder picker and
        /// its label, and wires the Load, checkbox, button and grid events.
        /// </summary>
        private void InitializeComponent()
        {
            this.Details1 = new System.Windows.Forms.Panel();
            this.scriptsFolder = new SmartFramework.Sage50c.Views.UserControls.PathFolder.PathFolderUserControl();
            this.label9 = new System.Windows.Forms.Label();
            this.NudNumberItemsBatch = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.btDefault = new System.Windows.Forms.Button();
            this.buttonTest = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btSQL = new System.Windows.Forms.Button();
            this.cbLine = new System.Windows.Forms.ComboBox();
            this.Inactive = new System.Windows.Forms.CheckBox();
            this.Password = new System.Windows.Forms.TextBox();
            this.txtStore = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.Company = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.User = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.URL2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.URL = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.gridFields = new System.Windows.Forms.DataGridView();
            this.Details1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NudNumberItemsBatch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridFields)).BeginInit();
            this.SuspendLayout();
            // 
            // Details1
            // 
            this.Details1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Details1.Controls.Add(this.scriptsFolder);
            this.Details1.Controls.Add(this.label9);
            this.Details1.Controls.Add(this.NudNumberItemsBatch);
            this.Details1.Controls.Add(this.label5);
            this.Details1.Controls.Add(this.btDefault);
            this.Details1.Controls.Add(this.buttonTest);
            this.Details1.Controls.Add(this.label1);
            this.Details1.Controls.Add(this.btSQL);
            this.Details1.Controls.Add(this.cbLine);
            this.Details1.Controls.Add(this.Inactive);
            this.Details1.Controls.Add(this.Password);
            this.Details1.Controls.Add(this.txtStore);
            this.Details1.Controls.Add(this.label8);
            this.Details1.Controls.Add(this.Company);
            this.Details1.Controls.Add(this.label7);
            this.Details1.Controls.Add(this.User);
            this.Details1.Controls.Add(this.label6);
            this.Details1.Controls.Add(this.URL2);
            this.Details1.Controls.Add(this.label4);
            this.Details1.Controls.Add(this.label3);
            this.Details1.Controls.Add(this.URL);
            this.Details1.Controls.Add(this.label2);
            this.Details1.Dock = System.Windows.Forms.DockStyle.Top;
            this.Details1.Location = new System.Drawing.Point(0, 0);
            this.Details1.Name = "Details1";
            this.Details1.Size = new System.Drawing.Size(1040, 156);
            this.Details1.TabIndex = 110;
            this.Details1.Paint += new System.Windows.Forms.PaintEventHandler(this.Details1_Paint);
            // 
            // scriptsFolder
            // 
            this.scriptsFolder.AutoHideAfterSelect = false;
            this.scriptsFolder.BackColor = System.Drawing.Color.White;
            this.scriptsFolder.Location = new System.Drawing.Point(774, 123);
            this.scriptsFolder.Name = "scriptsFolder";
            this.scriptsFolder.PathSelected = "";
            this.scriptsFolder.Size = new System.Drawing.Size(221, 20);
            this.scriptsFolder.TabIndex = 129;
            this.scriptsFolder.TextBoxBackColor = System.Drawing.Color.White;
            this.scriptsFolder.TextBoxFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scriptsFolder.Visible = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label9.Location = new System.Drawing.Point(337, 123);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(98, 13);
            this.label9.TabIndex = 131;
            this.label9.Text = "Nº Items por Bloco:";
            // 
            // NudNumberItemsBatch
            // 
            this.NudNumberItemsBatch.Location = new System.Drawing.Point(451, 120);
            this.NudNumberItemsBatch.Name = "NudNumberItemsBatch";
            this.NudNumberItemsBatch.Size = new System.Drawing.Size(165, 20);
            this.NudNumberItemsBatch.TabIndex = 130;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label5.Location = new System.Drawing.Point(639, 127);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(129, 13);
            this.label5.TabIndex = 128;
            this.label5.Text = "Executar scripts da pasta:";
            this.label5.Visible = false;
            // 
            // btDefault
            // 
            this.btDefault.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btDefault.Location = new System.Drawing.Point(639, 49);
            this.btDefault.Name = "btDefault";
            this.btDefault.Size = new System.Drawing.Size(154, 29);
            this.btDefault.TabIndex = 127;
            this.btDefault.Text = "Repor Configurações";
            this.btDefault.UseVisualStyleBackColor = true;
            this.btDefault.Click += new System.EventHandler(this.btDefault_Click);
            // 
            // buttonTest
            // 
            this.buttonTest.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTest.Location = new System.Drawing.Point(639, 85);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(154, 29);
            this.buttonTest.TabIndex = 127;
            this.buttonTest.Text = "Teste de Ligação";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(11, 122);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 123;
            this.label1.Text = "Linha de Preço:";
            // 
            // btSQL
            // 
            this.btSQL.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSQL.Location = new System.Drawing.Point(639, 13);
            this.btSQL.Name = "btSQL";
            this.btSQL.Size = new System.Drawing.Size(154, 29);
            this.btSQL.TabIndex = 126;
            this.btSQL.Text = "Query SQL";
            this.btSQL.UseVisualStyleBackColor = true;
            this.btSQL.Click += new System.EventHandler(this.btSQL_Click);
            // 
            // cbLine
            // 
            this.cbLine.BackColor = System.Drawing.Color.White;
            this.cbLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbLine.FormattingEnabled = true;
            this.cbLine.Location = new System.Drawing.Point(146, 119);
            this.cbLine.Name = "cbLine";
            this.cbLine.Size = new System.Drawing.Size(175, 21);
            this.cbLine.TabIndex = 122;
            // 
            // Inactive
            // 
            this.Inactive.AutoSize = true;
            this.Inactive.Location = new System.Drawing.Point(558, 17);
            this.Inactive.Name = "Inactive";
            this.Inactive.Size = new System.Drawing.Size(58, 17);
            this.Inactive.TabIndex = 121;
            this.Inactive.TabStop = false;
            this.Inactive.Text = "Inativo";
            this.Inactive.UseVisualStyleBackColor = true;
            this.Inactive.CheckedChanged += new System.EventHandler(this.Inactive_CheckedChanged);
            // 
            // Password
            // 
            this.Password.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Password.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Password.Location = new System.Drawing.Point(397, 67);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(219, 20);
            this.Password.TabIndex = 3;
            // 
            // txtStore
            // 
            this.txtStore.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtStore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtStore.Location = new System.Drawing.Point(397, 93);
            this.txtStore.Name = "txtStore";
            this.txtStore.Size = new System.Drawing.Size(219, 20);
            this.txtStore.TabIndex = 5;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label8.Location = new System.Drawing.Point(337, 96);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(30, 13);
            this.label8.TabIndex = 117;
            this.label8.Text = "Loja:";
            // 
            // Company
            // 
            this.Company.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Company.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Company.Location = new System.Drawing.Point(146, 93);
            this.Company.Name = "Company";
            this.Company.Size = new System.Drawing.Size(175, 20);
            this.Company.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label7.Location = new System.Drawing.Point(11, 95);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(51, 13);
            this.label7.TabIndex = 115;
            this.label7.Text = "Empresa:";
            // 
            // User
            // 
            this.User.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.User.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.User.Location = new System.Drawing.Point(146, 67);
            this.User.Name = "User";
            this.User.Size = new System.Drawing.Size(175, 20);
            this.User.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label6.Location = new System.Drawing.Point(11, 69);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 13);
            this.label6.TabIndex = 113;
            this.label6.Text = "Utilizador:";
            // 
            // URL2
            // 
            this.URL2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.URL2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.URL2.Location = new System.Drawing.Point(146, 41);
            this.URL2.Name = "URL2";
            this.URL2.Size = new System.Drawing.Size(470, 20);
            this.URL2.TabIndex = 1;
            this.URL2.Text = "https://eu.common.solumesl.com/common/api/v2/common/articles";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label4.Location = new System.Drawing.Point(11, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 111;
            this.label4.Text = "URL Artigos:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label3.Location = new System.Drawing.Point(337, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 110;
            this.label3.Text = "Password:";
            // 
            // URL
            // 
            this.URL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.URL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.URL.Location = new System.Drawing.Point(146, 15);
            this.URL.Name = "URL";
            this.URL.Size = new System.Drawing.Size(365, 20);
            this.URL.TabIndex = 0;
            this.URL.Text = "https://eu.common.solumesl.com/common/api/v2/token";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label2.Location = new System.Drawing.Point(11, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 108;
            this.label2.Text = "URL Login:";
            // 
            // gridFields
            // 
            this.gridFields.AllowUserToAddRows = false;
            this.gridFields.AllowUserToDeleteRows = false;
            this.gridFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridFields.Dock = System.Windows.Forms.DockStyle.Left;
            this.gridFields.Location = new System.Drawing.Point(0, 156);
            this.gridFields.Name = "gridFields";
            this.gridFields.RowHeadersWidth = 51;
            this.gridFields.Size = new System.Drawing.Size(616, 447);
            this.gridFields.TabIndex = 111;
            this.gridFields.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridFields_CellContentClick);
            this.gridFields.CurrentCellDirtyStateChanged += new System.EventHandler(this.gridFields_CurrentCellDirtyStateChanged);
            this.gridFields.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.gridFields_DataError);
            this.gridFields.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridFields_KeyUp);
            // 
            // FormSolumSaaS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridFields);
            this.Controls.Add(this.Details1);
            this.Name = "FormSolumSaaS";
            this.Size = new System.Drawing.Size(1040, 603);
            this.Load += new System.EventHandler(this.FormSolum_Load);
            this.Details1.ResumeLayout(false);
            this.Details1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NudNumberItemsBatch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridFields)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel Details1;
        private System.Windows.Forms.TextBox Password;
        private System.Windows.Forms.TextBox txtStore;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox Company;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox User;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox URL2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox URL;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// When ticked, Save and UpdateStore store Active "0", and Inactive_CheckedChanged locks
        /// most inputs.
        /// </summary>
        private System.Windows.Forms.CheckBox Inactive;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbLine;
        /// <summary>
        /// Two columns, "Campo" (field name) and "Valor" (query column), always rebuilt by
        /// BuildGrid or BuildGridFromFields.
        /// </summary>
        private System.Windows.Forms.DataGridView gridFields;
        private System.Windows.Forms.Button btDefault;
        private System.Windows.Forms.Button btSQL;
        private System.Windows.Forms.Button buttonTest;
        /// <summary>
        /// Hidden by the designer, yet Save and UpdateStore still write its PathSelected into
        /// ScriptsFolder.
        /// </summary>
        private SmartFramework.Sage50c.Views.UserControls.PathFolder.PathFolderUserControl scriptsFolder;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Bound to Store.NumberItemsBatch in both directions, cast to int on save.
        /// </summary>
        private System.Windows.Forms.NumericUpDown NudNumberItemsBatch;

        /// <summary>
        /// Holds a single Stores list, the same shape as StoreData.
        /// </summary>
        public class StoreDataWrapper
        {
            public List<Store> Stores { get; set; }
        }

        /// <summary>
        /// One store's settings as serialized in the JSON. String properties start as "", so
        /// properties absent from stored JSON read as "" instead of null; Fields has no initializer
        /// and stays null when absent.
        /// </summary>
        public class Store
        {
            public string StoreID { get; set; } = string.Empty;
            public string Provider { get; set; } = string.Empty;
            public string URL { get; set; } = string.Empty;
            public string URL2 { get; set; } = string.Empty;
            public string User { get; set; } = string.Empty;
            public string Password { get; set; } = string.Empty;
            public string Company { get; set; } = string.Empty;
            public string StoreCode { get; set; } = string.Empty;
            /// <summary>
            /// "0" when the Inactive box was ticked at save, "1" otherwise.
            /// </summary>
            public string Active { get; set; } = string.Empty;
            public string PriceLine { get; set; } = string.Empty;
            public string QuerySQL { get; set; } = string.Empty;
            public string ScriptsFolder { get; set; } = string.Empty;
            public string FieldIndex { get; set; } = string.Empty;
            public int NumberItemsBatch { get; set; }
            /// <summary>
            /// LoadData treats null as an empty list.
            /// </summary>
            public List<Field> Fields { get; set; }
        }

        /// <summary>
        /// One grid row: Name is the "Campo" label, and Value is the chosen query column or "".
        /// </summary>
        public class Field
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Root of the "Settings" JSON, {"Stores":[...]}, read by LoadData and rewritten whole by
        /// Save.
        /// </summary>
        public class StoreData
        {
            public List<Store> Stores { get; set; }
        }

        public class StoreManager
        {
            /// <summary>
            /// Parses jsonValue as StoreData and returns the first store whose StoreID equals
            /// storeId exactly (ordinal, case-sensitive). Returns null for no match, an empty or
            /// missing list, or JSON that Newtonsoft rejects with a JsonException.
            /// </summary>
            public Store GetStoreById(string jsonValue, string storeId)
            {
                try
                {
                    var data = JsonConvert.DeserializeObject<StoreData>(jsonValue);
                    if (data != null && data.Stores != null && data.Stores.Count > 0)
                    {
                        // With duplicate ids the first one wins, the same entry that Save's
                        // FirstOrDefault updates.
                        return data.Stores.Find(s => s.StoreID == storeId);
                    }
                }
                catch (JsonException ex)
                {
                    // The error only reaches the console; the caller sees null, the same as "not
                    // found".
                    Console.WriteLine("Erro ao analisar JSON: " + ex.Message);
                }

                return null;
            }

        }

        private void Details1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Runs once the control loads, after the constructor has built the default grid, so stored
        /// settings replace those defaults.
        /// </summary>
        private void FormSolum_Load(object sender, EventArgs e)
        {
            // Snapshot of the grid's normal cell style, restored when Inactive is unticked.
            defaultCellStyle = new DataGridViewCellStyle(gridFields.DefaultCellStyle);
            defaultCellStyle.BackColor = gridFields.DefaultCellStyle.BackColor;

            // Uses the id saved by the constructor; LoadData cannot run there because the control
            // must load first.
            LoadData(storeSelected);

        }

        /// <summary>
        /// Order matters: SmartApp before LoadPriceLines, which queries through it;
        /// InitializeComponent before anything that touches controls; styling before BuildGrid,
        /// whose alternating colour then wins.
        /// </summary>
        public FormSolumSaaS(string idStore, ISmartApp smartApp)
        {

            this.SmartApp = smartApp;
            InitializeComponent();
            LoadPriceLines();
            ApplyStyle_DataGridView(gridFields);
            BuildGrid();
            storeSelected = idStore;
            gridFields.KeyUp += new KeyEventHandler(gridFields_KeyUp);
        }

        /// <summary>
        /// True only when all six connection text boxes are non-empty; the price line, grid and
        /// Inactive state are not checked. The password is tested through its encrypted form.
        /// </summary>
        public bool FormIsValid()
        {
            var loginUrl = URL.Text;
            var articlesUrl = URL2.Text;
            var user = User.Text;
            var encryptedPassword = CryptoUtility.Encrypt(Password.Text, CryptoUtility.GenericKey);
            var company = Company.Text;
            var storeCode = txtStore.Text;

            return !string.IsNullOrEmpty(loginUrl) && !string.IsNullOrEmpty(articlesUrl) && !string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(encryptedPassword) && !string.IsNullOrEmpty(company) && !string.IsNullOrEmpty(storeCode);
        }

        /// <summary>
        /// All stores share one ConfGeneric row, Key1 'BravaVan' and Key2 'Settings', holding
        /// JSON of the form {"Stores":[...]}. A store with a matching StoreID is updated in place,
        /// otherwise it is appended. If the row does not exist, it is created with this store
        /// alone.
        /// </summary>
        public bool Save(string idStore)
        {
            // The provider is always written as "Solum SaaS", so a later LoadData keeps the saved
            // grid rows instead of calling BuildGrid.
            var provider = "Solum SaaS";
            var loginUrl = URL.Text;
            var articlesUrl = URL2.Text;
            var user = User.Text;
            var encryptedPassword = CryptoUtility.Encrypt(Password.Text, CryptoUtility.GenericKey);
            var company = Company.Text;
            var storeCode = txtStore.Text;
            var scriptsFolderPath = scriptsFolder.PathSelected.ToString();
            var active = "1";
            // FieldIndex is passed through as loaded or as last set by FormQuery.
            var fieldIndex = FieldIndex;
            // Throws NullReferenceException when no price line is selected.
            var priceLine = ((ComboboxItem)cbLine.SelectedItem).Value.ToString();

            if (Inactive.Checked == true)
            {
                active = "0";
            }

            //Obtem todos os Fields do grid
            var fields = new List<Field>();
            // Collects rows the same way as UpdateStore: rows without a name are skipped and a
            // null value becomes "".
            foreach (DataGridViewRow row in gridFields.Rows)
            {
                if (row.Cells[0].Value != null)
                {
                    var nameCell = row.Cells[0].Value.ToString();
                    var valueCell = row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : "";

                    var field = new Field()
                    {
                        Name = nameCell,
                        Value = valueCell
                    };
                    fields.Add(field);
                }
            }

            var newStore = new Store
            {
                StoreID = idStore,
                Provider = provider,
                URL = loginUrl,
                URL2 = articlesUrl,
                User = user,
                Password = encryptedPassword,
                Company = company,
                StoreCode = storeCode,
                Fields = fields,
                Active = active,
                PriceLine = priceLine,
                QuerySQL = this.QuerySQL,
                FieldIndex = fieldIndex,
                ScriptsFolder = scriptsFolderPath,
                NumberItemsBatch = (int)NudNumberItemsBatch.Value
            };

            var jsonValues = JsonConvert.SerializeObject(newStore, Formatting.Indented);

            // Guarda os valores na BD
            SQLBuilder sql = new SQLBuilder();
            sql.TableName = "ConfGeneric";
            sql.AddTextKey("Key1", "BravaVan");
            sql.AddTextKey("Key2", "Settings");

            //Verifica se a tabela tem o json
            var signConfig = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(sql);

            if (!signConfig.EOF) // Se existir dados, verifica se já existe a loja e adiciona ou atualiza
            {
                // An empty SettingValue deserializes to null; then neither branch below runs and
                // nothing is written, yet Save still returns true.
                string jsonvalue = signConfig.Fields["SettingValue"].Value.ToString();
                var storesData = JsonConvert.DeserializeObject<StoreData>(jsonvalue);
                // A record that holds no Stores list gets one, so this store is written.
                if (storesData != null && storesData.Stores == null)
                {
                    storesData.Stores = new List<Store>();
                }

                if (storesData != null && storesData.Stores != null)
                {
                    // Encontrar a loja existente
                    var existingStore = storesData.Stores.FirstOrDefault(s => s.StoreID == idStore);

                    if (existingStore != null)
                    {
                        // Update the store properties
                        existingStore.Provider = newStore.Provider;
                        existingStore.URL = newStore.URL;
                        existingStore.URL2 = newStore.URL2;
                        existingStore.User = newStore.User;
                        existingStore.Password = newStore.Password;
                        existingStore.Company = newStore.Company;
                        existingStore.StoreCode = newStore.StoreCode;
                        existingStore.Active = newStore.Active;
                        existingStore.PriceLine = newStore.PriceLine;
                        existingStore.QuerySQL = newStore.QuerySQL;
                        existingStore.Fields = newStore.Fields;
                        existingStore.ScriptsFolder = newStore.ScriptsFolder;
                        existingStore.NumberItemsBatch = newStore.NumberItemsBatch;
                        existingStore.FieldIndex = newStore.FieldIndex;

                        // Serializar e guardar
                        jsonvalue = JsonConvert.SerializeObject(storesData, Formatting.Indented);
                        // Quotes are doubled for the SQL string literal, as in UpdateStore.
                        jsonvalue = jsonvalue.Replace("'", "''");

                        // Criar o comando SQL para atualizar a configuração da loja
                        string updateSql = "UPDATE ConfGeneric SET SettingValue = '" + jsonvalue + "' WHERE Key1 = 'BravaVan' AND Key2 = 'Settings'";

                        // Executar o comando SQL
                        S50cData22.DataProvider dataProvider = this.SmartApp.Engine.DataManager.MainProvider;
                        int recordsAffected = 0;
                        int commandType = -1;
                        // The whole Stores list overwrites the single shared row.
                        dataProvider.Execute(updateSql, ref recordsAffected, ref commandType);
                    }
                    else
                    {
                        // Adicionar a nova loja
                        storesData.Stores.Add(newStore);

                        // Serializar e guardar
                        jsonvalue = JsonConvert.SerializeObject(storesData, Formatting.Indented);
                        // The appended store is serialized together with every existing one.
                        jsonvalue = jsonvalue.Replace("'", "''");

                        string updateSql = "UPDATE ConfGeneric SET SettingValue = '" + jsonvalue + "' WHERE Key1 = 'BravaVan' AND Key2 = 'Settings'";
                        S50cData22.DataProvider dataProvider = this.SmartApp.Engine.DataManager.MainProvider;
                        int recordsAffected = 0;
                        int commandType = -1;
                        // Same UPDATE as the branch above; the only difference is the added entry.
                        dataProvider.Execute(updateSql, ref recordsAffected, ref commandType);
                    }
                }
            }
            else
            {
                // The first save creates the record with only this store.
                var storesData = new StoreData { Stores = new List<Store> { newStore } };
                string jsonValue = JsonConvert.SerializeObject(storesData, Formatting.Indented);
                jsonValue = jsonValue.Replace("'", "''");

                // Criar o comando SQL para inserir a nova configuração
                string insertSql = "INSERT INTO ConfGeneric (Key1, Key2, SettingValue) VALUES ('BravaVan', 'Settings', '" + jsonValue + "')";

                // Executar o comando SQL
                S50cData22.DataProvider dataProvider = this.SmartApp.Engine.DataManager.MainProvider;
                int recordsAffected = 0;
                int commandType = -1;
                dataProvider.Execute(insertSql, ref recordsAffected, ref commandType);

            }
            // The select recordset stays open until after the write, then is closed on every path.
            signConfig.Close();
            // Returns true on every path that completes; exceptions from the cast, JSON or SQL
            // calls propagate to the caller.
            return true;
        }

        /// <summary>
        /// Writes newTextSqlValue into the second cell of selectedRow; with no selected row it does
        /// nothing.
        /// </summary>
        private void UpdateDataGridView(string newTextSqlValue)
        {
            if (selectedRow != null)
            {
                selectedRow.Cells[1].Value = newTextSqlValue;
            }
        }

        /// <summary>
        /// Handles FormQuery's SaveButtonClicked and LoadData's packed values. It expects JSON such
        /// as {"QuerySQL":"select ...","FieldIndex":"ItemID","FieldsQuery":["ItemID","Descricao"]}.
        /// QuerySQL and FieldIndex are taken as sent, and FieldsQuery becomes the new dropdown
        /// list; a null FieldsQuery gives a null array, which RefreshComboboxGrid cannot add.
        /// </summary>
        private void UpdateSQL(string jsonValues)
        {
            dynamic jsonResult = JsonConvert.DeserializeObject(jsonValues);
            QuerySQL = jsonResult.QuerySQL;
            FieldIndex = jsonResult.FieldIndex;
            string[] columns = jsonResult.FieldsQuery.ToObject<string[]>();

            RefreshComboboxGrid(columns);
        }

        /// <summary>
        /// Mirrors the checkbox: ticked disables the connection inputs, price line, test button and
        /// grid, and greys the grid; unticked reverses this. The Query SQL and reset buttons, batch
        /// size and scripts folder stay enabled either way.
        /// </summary>
        private void Inactive_CheckedChanged(object sender, EventArgs e)
        {
            URL.Enabled = !Inactive.Checked;
            URL2.Enabled = !Inactive.Checked;
            User.Enabled = !Inactive.Checked;
            Password.Enabled = !Inactive.Checked;
            Company.Enabled = !Inactive.Checked;
            txtStore.Enabled = !Inactive.Checked;
            gridFields.Enabled = !Inactive.Checked;

            if (Inactive.Checked)
            {
                buttonTest.Enabled = false;
                cbLine.Enabled = false;
                gridFields.Enabled = false;

                // Alterar as cores do DataGridView
                gridFields.BackColor = System.Drawing.SystemColors.ControlLight;
                // ForeColor and Font are ambient, so the grey and italic reach cells that set
                // neither themselves.
                gridFields.ForeColor = System.Drawing.SystemColors.GrayText;

                // Alterar para somente leitura
                gridFields.ReadOnly = true;

                // Alterar a fonte para itálico
                gridFields.Font = new System.Drawing.Font(gridFields.Font, System.Drawing.FontStyle.Italic);

                // Adicionar evento para alterar as cores das células individuais
                gridFields.CellFormatting += this.GridFields_CellFormatting;
            }
            else
            {
                buttonTest.Enabled = true;
                cbLine.Enabled = true;
                gridFields.Enabled = true;

                // Restaurar as cores padrão do DataGridView
                gridFields.BackColor = System.Drawing.SystemColors.Window;
                gridFields.ForeColor = System.Drawing.SystemColors.ControlText;
                gridFields.ReadOnly = false;
                gridFields.BackgroundColor = System.Drawing.SystemColors.Window;
                // A new Font is built from the current one each time, switching between italic and
                // regular.
                gridFields.Font = new System.Drawing.Font(gridFields.Font, System.Drawing.FontStyle.Regular);

                // Remover o evento de formatação de células
                gridFields.CellFormatting -= this.GridFields_CellFormatting;
                // Restores the cell style captured in FormSolum_Load, replacing the grey cells
                // painted while inactive.
                gridFields.DefaultCellStyle = defaultCellStyle;
            }
        }

        // Método para alterar a cor das células
        private void GridFields_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Negative indices are header cells, left unpainted.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                e.CellStyle.BackColor = System.Drawing.Color.LightGray; // Alterar a cor da célula
            }
        }

        /// <summary>
        /// Opens FormQuery modally with the selected price-line id, the current query and
        /// FieldIndex. Its save event feeds UpdateSQL, which replaces QuerySQL, FieldIndex and the
        /// dropdown choices. The subscription lives only as long as this dialog instance, which the
        /// using block disposes.
        /// </summary>
        private void btSQL_Click(object sender, EventArgs e)
        {
            //Abrir o formulário de SQL
            using (FormQuery frm = new FormQuery(((ComboboxItem)cbLine.SelectedItem).Value.ToString(), QuerySQL, FieldIndex, this.SmartApp))
            {
                frm.SaveButtonClicked += UpdateSQL;
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// On Yes, BuildGrid restores the default rows, dropdown and built-in query; FieldIndex and
        /// the connection fields are kept, and nothing is saved until Save runs.
        /// </summary>
        private void btDefault_Click(object sender, EventArgs e)
        {
            DialogResult opcao = MessageBox.Show("Deseja recarregar os valores padrão?", "BravaVan", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (opcao == DialogResult.Yes)
            {
                BuildGrid();
            }
        }

        /// <summary>
        /// Having a DataError handler at all stops the grid's default error dialog, for example for
        /// a value the dropdown does not list; the message is read and discarded.
        /// </summary>
        private void gridFields_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            var errorMessage = e.Exception.Message;
        }

        //Remoção dos dados no Datagrid com delete.
        private void gridFields_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete clears the "Valor" cell of the current row whatever column has focus; row
            // deletion is disabled, so the key never removes a row.
            if (e.KeyCode == Keys.Delete && gridFields.CurrentCell != null)
            {
                var row = gridFields.CurrentRow;
                var columnIndex = 1; // Coluna "Valor"
                row.Cells[columnIndex].Value = null;
            }
        }


        /// <summary>
        /// Requests a token with the URLs, user and plain password currently typed, then loads the
        /// remote field names for the typed company. A token of "ERROR" means the login failed, and
        /// code is shown in the title. Only the field fetch and grid rebuild are inside try. On
        /// success the grid is rebuilt from the remote names and the values saved in store, so
        /// unsaved edits to the map are lost.
        /// </summary>
        private async void buttonTest_Click(object sender, EventArgs e)
        {
            IProvider solusProvider = new SolusSaaS(this.URL.Text, this.URL2.Text, this.User.Text, this.Password.Text);
            var (access_token, code) = await solusProvider.GetToken();
            if (access_token == "ERROR")
            {
                MessageBox.Show("Erro ao conectar o serviço Solum SaaS. Verifique as credenciais.", "BravaVan - " + code, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                try
                {
                    var solumFields = await solusProvider.GetArticleFieldNames(this.Company.Text);
                    BuildGridFromFields(solumFields);
                    MessageBox.Show("Credenciais testadas com sucesso.", "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The names are also written to the console.
                    foreach (var field in solumFields)
                    {
                        Console.WriteLine(field);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ligação OK mas erro ao obter campos.\n" + ex.Message, "BravaVan", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                }
            }
        }

        /// <summary>
        /// Commits each dropdown pick as soon as it is made, instead of when the cell loses focus,
        /// so a Save run right after a pick reads the new value.
        /// </summary>
        private void gridFields_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var grid = (DataGridView)sender;
            if (grid.IsCurrentCellDirty)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Sets the grid's look once in the constructor: no add, delete or row resize, no row
        /// headers, fixed 30 px rows, and custom header and selection colours. BuildGrid then
        /// overrides the alternating row colour.
        /// </summary>
        private void ApplyStyle_DataGridView(System.Windows.Forms.DataGridView dataGridView)
        {
            // 1. Ocultar a última linha vazia
            dataGridView.AllowUserToAddRows = false;

            // 2. Desabilitar eliminar rows
            dataGridView.AllowUserToDeleteRows = false;

            // 3. Desabilitar ajuste da altura das row
            dataGridView.AllowUserToResizeRows = false;

            // 4. Desabilitar multi seleção
            dataGridView.MultiSelect = false;

            // 5. Ocultar a primeira coluna
            dataGridView.RowHeadersVisible = false;

            // 6. Remover a moldura do DataGridView
            dataGridView.BorderStyle = BorderStyle.None;

            // 7. Configurar o espaço em branco como branco
            dataGridView.BackgroundColor = System.Drawing.Color.White;

            // 8. Configurar para ocupar todo o espaço disponível
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            // 9. Desativar estilos visuais para aplicar estilos personalizados
            dataGridView.EnableHeadersVisualStyles = false;

            // 10. Configurar o fundo do cabeçalho das colunas
            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
            dataGridView.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.Black;
            dataGridView.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Bold);

            // 11. Configurar a altura do cabeçalho
            dataGridView.ColumnHeadersHeight = 30;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // 12. Configurar propriedades do fundo de todas as rows
            dataGridView.DefaultCellStyle.BackColor = System.Drawing.Color.White;
            dataGridView.DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
            dataGridView.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Regular);
            dataGridView.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(220, 235, 255);
            dataGridView.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Black;

            // 13. Configurar a altura das rows
            dataGridView.RowTemplate.Height = 30;

            // 14. Adicionar bordas mais claras
            dataGridView.GridColor = System.Drawing.Color.FromArgb(220, 220, 220);

            // 15. Alternar cores das rows (para estilo alternado)
            dataGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(248, 250, 252);
        }

        private void gridFields_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
