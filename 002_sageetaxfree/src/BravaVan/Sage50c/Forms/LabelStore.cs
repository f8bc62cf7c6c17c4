/*
 * Keeps markdown label rules, the tags printed from them and List & Label layout files in SQL
 * Server, with no in-memory state beyond the constants. Save writes one header row and one tag row
 * per rule, and Load reads them back as LabelDef objects. Issue copies a rule's tag row under a
 * fresh random tag and adds a code row that binds that tag to one item; BoundItem, BoundUntil,
 * MarkUsed and IsTag later look the tag up. RegisterActive and Issue pass tags to
 * FuncPOS.AddToSession. The layout half seeds, repairs, restores, imports, exports and deletes
 * rows of UX_SD_RepoItems from an embedded JSON package, and most entry points first call
 * EnsureTables or EnsureSampleLayout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using S50cBO22;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartFramework.Sage50c;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.Interfaces;
using SmartFramework.Sage50c.Utilities;

namespace BravaVan.Sage50c.Forms
{
    internal static class LabelStore
    {
        /// <summary>
        /// Load copies these two folders into each LabelDef it builds, and Prepare fills them in
        /// when an item leaves them blank.
        /// </summary>
        public const string DefaultRequest = @"C:\SmartApps\LL_Samples\ReportCall";
        public const string DefaultLayouts = @"C:\SmartApps\LL_Samples\";
        /// <summary>
        /// EnsureSampleLayout inserts the embedded sample under this repository id, DeleteLayout
        /// refuses to delete it, and RestoreSample and ReplaceShippedSample overwrite its content
        /// in place.
        /// </summary>
        public const string SampleLayoutId = "repository://{8F3C1A20-5B7E-4D11-9C6A-0A11D0E5A001}";
        public const string SampleLayoutName = "MarkDownSample";

        public const string DefaultQuery=@"SELECT i.ItemID AS ItemID, n.[Description] AS Description, i.UnitOfSaleID AS UnitOfSaleID, " +
"CONVERT(decimal(10,2), CASE WHEN i.BarCodeType = 2 AND w.Weight IS NOT NULL THEN isp.TaxIncludedPrice * w.Weight ELSE isp.TaxIncludedPrice END) AS TaxIncludedPrice, " +
"@Barcode AS Barcode, " +
"CONVERT(decimal(18,2), headerTag.[value]) AS Discount, " +
"headerTag.idPriceLine AS PriceLine, " +
"CAST(GETDATE() AS datetime) AS StartDate, " +
"CAST(@ValidUntil AS datetime) AS EndDate, " +
"CONVERT(decimal(5,3), ISNULL(w.Weight, 0)) AS decimal_value " +
"FROM Item i " +
"INNER JOIN UX_SD_Tools_Header_Tag headerTag ON headerTag.id = TRY_CONVERT(int, @RuleID) " +
"INNER JOIN UX_SD_Tools_Header header ON header.id = headerTag.idHeader " +
"INNER JOIN ItemNames n ON n.ItemID = i.ItemID AND n.LanguageID = 'PTG' " +
"INNER JOIN ItemSellingPrices isp ON isp.ItemID = i.ItemID AND isp.PriceLineID = headerTag.idPriceLine " +
"OUTER APPLY (SELECT TRY_CONVERT(decimal(5,3), STUFF(LEFT(RIGHT(@Barcode, 5), 4), NULLIF(LEN(LEFT(RIGHT(@Barcode, 5), 4)) - 2, 0), 0, '.')) AS Weight) w " +
"WHERE i.ItemID = @ItemID FOR JSON PATH, WITHOUT_ARRAY_WRAPPER";

        public const string PriceQuery =
            "SELECT i.ItemID AS ItemID, n.[Description] AS Description, @Barcode AS Barcode, " +
            "CAST('' AS varchar(6)) AS Tag, CONVERT(decimal(18,2), 0) AS Discount, N'' AS DiscountType, " +
            "CONVERT(decimal(10,2), ISNULL(isp.TaxIncludedPrice, 0)) AS Price, " +
            "CONVERT(decimal(10,2), ISNULL(isp.TaxIncludedPrice, 0)) AS PromoPrice " +
            "FROM Item i " +
            "INNER JOIN ItemNames n ON n.ItemID = i.ItemID AND n.LanguageID = 'PTG' " +
            "LEFT JOIN ItemSellingPrices isp ON isp.ItemID = i.ItemID AND isp.PriceLineID = 1 " +
            "WHERE i.ItemID = @ItemID FOR JSON PATH, WITHOUT_ARRAY_WRAPPER";

        /// <summary>
        /// Each table is passed to SQLUtility.CreateTable with its name and full DDL. The
        /// COL_LENGTH checks then add any newer columns that older copies of the tables lack. They
        /// run after their table's CreateTable call because they inspect that table. Almost every
        /// operation below calls this method first, so each call makes several round trips to the
        /// database.
        /// </summary>
        public static void EnsureTables(ISmartApp app)
        {
            SQLUtility sql = new SQLUtility(app);
            sql.CreateTable("UX_SD_Tools_Header","CREATE TABLE [dbo].[UX_SD_Tools_Header]([id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,[idType] [int] NOT NULL,[status] [bit] NOT NULL CONSTRAINT [DF_UX_SD_Tools_Header_status] DEFAULT ((1)),[desig] [varchar](200) NOT NULL)");
            sql.CreateTable("UX_SD_Tools_Header_Tag","CREATE TABLE [dbo].[UX_SD_Tools_Header_Tag]([id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,[idHeader] [int] NOT NULL,[idType] [tinyint] NOT NULL,[idPriceLine] [int] NOT NULL,[idLanguage] [nvarchar](3) NOT NULL CONSTRAINT [DF_UX_SD_Tools_Header_Tag_idLanguage] DEFAULT ('PTG'),[tag] [varchar](6) NOT NULL,[startDate] [datetime] NOT NULL,[endDate] [datetime] NOT NULL,[value] [decimal](18, 2) NOT NULL,[LayoutID] [varchar](200) NULL)");
            try
            {
                // Each ALTER only runs when COL_LENGTH finds no such column, so repeating it is
                // harmless. Any error in this block is swallowed, and the caller carries on.
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Tools_Header_Tag', 'LayoutID') IS NULL ALTER TABLE dbo.UX_SD_Tools_Header_Tag ADD LayoutID varchar(200) NULL");
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Tools_Header_Tag', 'validDays') IS NULL ALTER TABLE dbo.UX_SD_Tools_Header_Tag ADD validDays int NULL");
            }
            catch { }
            sql.CreateTable("UX_SD_Price_Markdown_Code","CREATE TABLE [dbo].[UX_SD_Price_Markdown_Code]([id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,[idHeader] [int] NOT NULL,[tag] [varchar](6) NOT NULL,[itemId] [varchar](50) NOT NULL,[created] [datetime] NOT NULL CONSTRAINT [DF_UX_SD_Price_Markdown_Code_created] DEFAULT (GETDATE()),[endDate] [datetime] NULL)");
            try
            {
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Price_Markdown_Code', 'endDate') IS NULL ALTER TABLE dbo.UX_SD_Price_Markdown_Code ADD endDate datetime NULL");
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Price_Markdown_Code', 'printQty') IS NULL ALTER TABLE dbo.UX_SD_Price_Markdown_Code ADD printQty int NULL");
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Price_Markdown_Code', 'usedCount') IS NULL ALTER TABLE dbo.UX_SD_Price_Markdown_Code ADD usedCount int NULL");
                sql.ExecuteCommand("IF COL_LENGTH('dbo.UX_SD_Price_Markdown_Code', 'usedAt') IS NULL ALTER TABLE dbo.UX_SD_Price_Markdown_Code ADD usedAt datetime NULL");
            }
            catch { }
        }

        /// <summary>
        /// Checks and clamps the input before it touches the database. A headerId of 0 or below
        /// means the rule has not been saved yet. A validUntil in the past becomes today. Copies
        /// are held to 1..999, so 0 becomes 1 and 1500 becomes 999.
        /// </summary>
        public static string Issue(ISmartApp app, int headerId, string itemId, DateTime validUntil, int copies)
        {
            if (headerId <= 0) throw new InvalidOperationException("Grave a regra antes de imprimir.");
            itemId = (itemId ?? string.Empty).Trim();
            if (itemId.Length == 0) throw new InvalidOperationException("Indique o artigo.");
            if (validUntil.Date < DateTime.Today) validUntil = DateTime.Today;
            if (copies < 1) copies = 1; if (copies > 999) copies = 999;
            // For example, a validUntil 10 days ahead gives 10. Today gives 0, which is raised to
            // 1, so validDays is never stored below 1.
            int days = (validUntil.Date - DateTime.Today).Days; if (days < 1) days = 1;

            EnsureTables(app);
            // The "#" prefix makes the issued tag sort behind the rule's own tag in the ORDER BY
            // clauses used here and in Load.
            string tag = NextTag(app, "#");
            string date = validUntil.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            SQLUtility sql = new SQLUtility(app);

            // The SELECT copies the header's first tag row, ordering rows whose tag does not start
            // with '#' first and then by lowest id. The copy gets the new tag, today as start,
            // validUntil as end and the computed day count. If the header has no tag row, this
            // inserts nothing, but the code row below is still written.
            sql.ExecuteCommand("INSERT INTO dbo.UX_SD_Tools_Header_Tag (idHeader, idType, idPriceLine, idLanguage, tag, startDate, endDate, value, LayoutID, validDays) " +
                "SELECT TOP 1 idHeader, idType, idPriceLine, idLanguage, '" + Esc(tag) + "', CAST(GETDATE() AS date), '" + date + "', value, LayoutID, " + days.ToString(CultureInfo.InvariantCulture) +
                " FROM dbo.UX_SD_Tools_Header_Tag WHERE idHeader = " + headerId.ToString(CultureInfo.InvariantCulture) + " ORDER BY CASE WHEN ISNULL(tag, N'') LIKE N'#%' THEN 1 ELSE 0 END, id");
            // The code row ties the new tag to one item. The item id is clipped to 50 characters
            // to fit the itemId column, and usedCount starts at 0.
            sql.ExecuteCommand("INSERT INTO dbo.UX_SD_Price_Markdown_Code (idHeader, tag, itemId, endDate, printQty, usedCount) VALUES (" +
                headerId.ToString(CultureInfo.InvariantCulture) + ", '" + Esc(tag) + "', '" + Esc(Clip(itemId, 50)) + "', '" + date + "', " + copies.ToString(CultureInfo.InvariantCulture) + ", 0)");
            // A failure while registering the tag with FuncPOS is swallowed, so the tag is still
            // returned after both rows are written.
            try { new SmartFramework.Sage50c.Controllers.FuncPOS(app).AddToSession(new FuncPOSClass() { POSFunctionID = tag, LocalizedFunction = tag, LanguageID = "PTG" }); } catch { }
            return tag;
        }

        /// <summary>
        /// Returns the item of the first code row that carries the tag. The tag is trimmed and
        /// clipped to 6 characters, the column width. A blank tag, no match, a NULL itemId or any
        /// exception all give null.
        /// </summary>
        public static string BoundItem(ISmartApp app, string tag)
        {
            if (string.IsNullOrWhiteSpace(tag)) return null;
            try
            {
                EnsureTables(app);
                DataTable rows = new SQLUtility(app).GetDataTable("SELECT TOP 1 itemId FROM dbo.UX_SD_Price_Markdown_Code WHERE tag = '" + Esc(Clip(tag.Trim(), 6)) + "'");
                return rows.Rows.Count > 0 && !rows.Rows[0].IsNull(0) ? Cell(rows.Rows[0], 0) : null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Works like BoundItem, but returns only the date part of the code row's endDate. It gives
        /// null on a blank tag, no row, a NULL date or any error.
        /// </summary>
        public static DateTime? BoundUntil(ISmartApp app, string tag)
        {
            if (string.IsNullOrWhiteSpace(tag)) return null;
            try
            {
                EnsureTables(app);
                DataTable rows = new SQLUtility(app).GetDataTable("SELECT TOP 1 endDate FROM dbo.UX_SD_Price_Markdown_Code WHERE tag = '" + Esc(Clip(tag.Trim(), 6)) + "'");
                return rows.Rows.Count > 0 && !rows.Rows[0].IsNull(0) ? Convert.ToDateTime(rows.Rows[0][0]).Date : (DateTime?)null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Every call adds one to usedCount. usedAt is set only the first time, because ISNULL
        /// keeps an existing value. All code rows with the tag are updated, and errors are
        /// swallowed.
        /// </summary>
        public static void MarkUsed(ISmartApp app, string tag)
        {
            if (string.IsNullOrWhiteSpace(tag)) return;
            try
            {
                EnsureTables(app);
                new SQLUtility(app).ExecuteCommand("UPDATE dbo.UX_SD_Price_Markdown_Code SET usedCount = ISNULL(usedCount, 0) + 1, usedAt = ISNULL(usedAt, GETDATE()) WHERE tag = '" + Esc(Clip(tag.Trim(), 6)) + "'");
            }
            catch { }
        }

        public static List<LabelDef> Load(ISmartApp app)
        {
            List<LabelDef> result = new List<LabelDef>();
            EnsureTables(app);
            string sql="SELECT h.id, h.desig, h.status, ISNULL(t.id, 0), ISNULL(t.tag, N''), ISNULL(t.idType, 1), ISNULL(t.value, 0), ISNULL(t.startDate, GETDATE()), ISNULL(t.endDate, DATEADD(day, 7, GETDATE())), ISNULL(t.idPriceLine, 1), ISNULL(t.LayoutID, N''), ISNULL(t.validDays, 0) " +
                "FROM dbo.UX_SD_Tools_Header h OUTER APPLY (SELECT TOP 1 id, tag, idType, value, startDate, endDate, idPriceLine, LayoutID, validDays FROM dbo.UX_SD_Tools_Header_Tag WHERE idHeader = h.id ORDER BY CASE WHEN ISNULL(tag, N'') LIKE N'#%' THEN 1 ELSE 0 END, id) t " +
                "WHERE h.idType = 1 ORDER BY h.id";
            foreach (DataRow r in new SQLUtility(app).GetDataTable(sql).Rows)
            {
                // An empty tag gives the prefix "#". Otherwise the prefix is the tag's first
                // character.
                string tagValue=Cell(r,4);
                result.Add(new LabelDef
                {
                    Id=ToInt(r[0]), Name=Cell(r,1), Active=ToBool(r[2]), TagId=ToInt(r[3]), Tag=tagValue,Prefix=tagValue.Length==0?"#":tagValue.Substring(0,1),
                    DiscountType=ToInt(r[5])==0?1:ToInt(r[5]), Value=ToDecimal(r[6]), Start=ToDate(r[7]), End=ToDate(r[8]), PriceLineId=ToInt(r[9])==0?1:ToInt(r[9]), LayoutToUse=Cell(r,10), Days=ToInt(r[11])>0?ToInt(r[11]):DaysBetween(ToDate(r[7]),ToDate(r[8])),
                    LayoutType="label", PathToRequest=DefaultRequest, PathToLayout=DefaultLayouts, Query=DefaultQuery
                });
            }
            return result;
        }

        /// <summary>
        /// Treats the list as the full set of idType 1 rules. Any such header whose id is not in
        /// the list is deleted together with its code and tag rows. Each remaining named item is
        /// then normalized by Prepare and updated or inserted. New ids are written back onto the
        /// items so a later Save updates rather than inserts.
        /// </summary>
        public static void Save(ISmartApp app, IList<LabelDef> items)
        {
            EnsureTables(app);
            SQLUtility sql=new SQLUtility(app);
            List<int> ids=new List<int>();
            // Only items with an id above 0 and a non-blank name are kept. A saved item whose name
            // was cleared is therefore deleted below.
            if(items!=null)foreach(LabelDef item in items)if(item!=null&&item.Id>0&&!string.IsNullOrWhiteSpace(item.Name))ids.Add(item.Id);
            // For example, ids 3 and 7 give "3,7". An empty list gives "0", which matches no
            // IDENTITY id, so every idType 1 header is deleted.
            string list=ids.Count==0?"0":string.Join(",",ids);
            // Child rows go first: codes, then tags, then headers. Each DELETE selects its headers
            // through the same NOT IN list.
            sql.ExecuteCommand("DELETE FROM dbo.UX_SD_Price_Markdown_Code WHERE idHeader IN (SELECT id FROM dbo.UX_SD_Tools_Header WHERE idType = 1 AND id NOT IN ("+list+"))");
            sql.ExecuteCommand("DELETE FROM dbo.UX_SD_Tools_Header_Tag WHERE idHeader IN (SELECT id FROM dbo.UX_SD_Tools_Header WHERE idType = 1 AND id NOT IN ("+list+"))");
            sql.ExecuteCommand("DELETE FROM dbo.UX_SD_Tools_Header WHERE idType = 1 AND id NOT IN ("+list+")");
            if(items==null)return;
            foreach(LabelDef item in items)
            {
                if(item==null||string.IsNullOrWhiteSpace(item.Name))continue;
                Prepare(item);
                if (!string.IsNullOrEmpty(item.Tag) && TagTaken(sql,item.Tag,item.TagId)) throw new InvalidOperationException("A etiqueta "+item.Tag+" já está a ser usada.");
                // The idType = 1 condition keeps the update from touching headers of any other
                // type that share the id.
                if(item.Id>0)sql.ExecuteCommand("UPDATE dbo.UX_SD_Tools_Header SET desig = '"+Esc(Clip(item.Name,200))+"', status = "+(item.Active?"1":"0")+" WHERE id = "+item.Id.ToString(CultureInfo.InvariantCulture)+" AND idType = 1");
                else
                {
                    // The insert hands back the new header's own id (OUTPUT), so a rule saved at the
                    // same time elsewhere cannot be taken for it.
                    item.Id=ToInt(sql.GetDataTable("INSERT INTO dbo.UX_SD_Tools_Header (idType, status, desig) OUTPUT INSERTED.id VALUES (1, "+(item.Active?"1":"0")+", '"+Esc(Clip(item.Name,200))+"')").Rows[0][0]);
                }
                // Dates are written as yyyy-MM-dd and numbers with the invariant culture. A value
                // of 12.5 is written as 12.5 whatever the machine's locale.
                string payload="idType = "+item.DiscountType.ToString(CultureInfo.InvariantCulture)+", idPriceLine = "+item.PriceLineId.ToString(CultureInfo.InvariantCulture)+", idLanguage = 'PTG', tag = '"+Esc(Clip(item.Tag,6))+"', startDate = '"+item.Start.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)+"', endDate = '"+item.End.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)+"', value = "+item.Value.ToString(CultureInfo.InvariantCulture)+", LayoutID = '"+Esc(Clip(item.LayoutToUse,200))+"', validDays = "+item.Days.ToString(CultureInfo.InvariantCulture);
                if(item.TagId>0)sql.ExecuteCommand("UPDATE dbo.UX_SD_Tools_Header_Tag SET "+payload+" WHERE id = "+item.TagId.ToString(CultureInfo.InvariantCulture));
                else
                {
                    sql.ExecuteCommand("INSERT INTO dbo.UX_SD_Tools_Header_Tag (idHeader, idType, idPriceLine, idLanguage, tag, startDate, endDate, value, LayoutID, validDays) VALUES ("+item.Id.ToString(CultureInfo.InvariantCulture)+", "+item.DiscountType.ToString(CultureInfo.InvariantCulture)+", "+item.PriceLineId.ToString(CultureInfo.InvariantCulture)+", 'PTG', '"+Esc(Clip(item.Tag,6))+"', '"+item.Start.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)+"', '"+item.End.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)+"', "+item.Value.ToString(CultureInfo.InvariantCulture)+", '"+Esc(Clip(item.LayoutToUse,200))+"', "+item.Days.ToString(CultureInfo.InvariantCulture)+")");
                    // TagId becomes the highest tag row id for the header. The next Save of this
                    // item then takes the UPDATE branch.
                    item.TagId=ToInt(sql.GetDataTable("SELECT ISNULL(MAX(id), 0) FROM dbo.UX_SD_Tools_Header_Tag WHERE idHeader = "+item.Id.ToString(CultureInfo.InvariantCulture)).Rows[0][0]);
                }
            }
        }

        /// <summary>
        /// The prefix is trimmed, defaults to "#" and is cut to two characters. Uppercase hex from
        /// a new GUID fills the tag to 6 characters. With "#" that is five hex digits; with "AB" it
        /// is four.
        /// </summary>
        public static string NextTag(ISmartApp app, string prefix)
        {
            EnsureTables(app);
            SQLUtility sql=new SQLUtility(app);
            string tagPrefix=string.IsNullOrWhiteSpace(prefix)?"#":prefix.Trim(); if(tagPrefix.Length>2)tagPrefix=tagPrefix.Substring(0,2);
            // Each candidate is checked with TagTaken and tagId 0. Since IDENTITY ids start at 1,
            // that condition matches every tag row.
            for(int i=0;i<20;i++)
            {
                string random=Guid.NewGuid().ToString("N").Substring(0,6-tagPrefix.Length).ToUpperInvariant();
                string tag=tagPrefix+random;
                if(!TagTaken(sql,tag,0))return tag;
            }
            // After 20 taken candidates, prefix plus "0000" is returned without checking whether
            // it is taken.
            return tagPrefix+"0000";
        }

        /// <summary>
        /// Tag rows written by Save and by Issue both live in UX_SD_Tools_Header_Tag, so either
        /// kind counts. A blank tag or any error gives false.
        /// </summary>
        public static bool IsTag(ISmartApp app, string tag)
        {
            if(string.IsNullOrWhiteSpace(tag))return false;
            try
            {
                EnsureTables(app);
                DataTable rows=new SQLUtility(app).GetDataTable("SELECT COUNT(*) FROM dbo.UX_SD_Tools_Header_Tag WHERE tag = '"+Esc(Clip(tag.Trim(),6))+"'");
                return rows.Rows.Count>0&&ToInt(rows.Rows[0][0])>0;
            }
            catch { return false; }
        }

        /// <summary>
        /// Selects tags of active idType 1 headers whose window contains the current time.
        /// DATEADD(day, 1, endDate) keeps a tag valid through the whole of its end day. Tag rows
        /// copied by Issue share the header, so they are included too. Blank tags are skipped.
        /// </summary>
        public static void RegisterActive(ISmartApp app)
        {
            EnsureTables(app);
            DataTable rows=new SQLUtility(app).GetDataTable("SELECT t.tag FROM dbo.UX_SD_Tools_Header h INNER JOIN dbo.UX_SD_Tools_Header_Tag t ON t.idHeader = h.id WHERE h.idType = 1 AND h.status = 1 AND GETDATE() >= t.startDate AND GETDATE() < DATEADD(day, 1, t.endDate)");
            SmartFramework.Sage50c.Controllers.FuncPOS func=new SmartFramework.Sage50c.Controllers.FuncPOS(app);
            foreach(DataRow row in rows.Rows)
            {
                string tag=Cell(row,0).Trim();
                if(tag.Length==0)continue;
                func.AddToSession(new FuncPOSClass(){POSFunctionID=tag,LocalizedFunction=tag,LanguageID="PTG"});
            }
        }

        /// <summary>
        /// The first query filters on LanguageID 'PTG'. If it throws, the same list is read again
        /// without that filter.
        /// </summary>
        public static List<PriceLineOption> LoadPriceLines(ISmartApp app)
        {
            List<PriceLineOption> result=new List<PriceLineOption>();
            SQLUtility sql=new SQLUtility(app);
            DataTable rows;
            try { rows=sql.GetDataTable("SELECT PriceLineID, ShortDescription FROM PriceLine WHERE LanguageID = 'PTG' ORDER BY PriceLineID"); }
            catch { rows=sql.GetDataTable("SELECT PriceLineID, ShortDescription FROM PriceLine ORDER BY PriceLineID"); }
            foreach(DataRow row in rows.Rows)
            {
                int id=ToInt(row[0]);
                string caption=Cell(row,1);
                // Lower-cases the caption and strips Portuguese accents so the matches below
                // ignore them. For example, "Preçário" becomes "precario".
                string normalized=caption.ToLowerInvariant().Replace("ç","c").Replace("á","a").Replace("à","a").Replace("ã","a").Replace("é","e").Replace("ê","e").Replace("í","i").Replace("ó","o").Replace("ô","o").Replace("õ","o").Replace("ú","u");
                // Não expor a linha de custo: qualquer etiqueta de saída a populá-la "esconde" a margem real.
                if(id>0&&normalized.IndexOf("custo",StringComparison.Ordinal)<0&&normalized.IndexOf("precario",StringComparison.Ordinal)<0)result.Add(new PriceLineOption{Id=id,Caption=caption});
            }
            if(result.Count==0)result.Add(new PriceLineOption{Id=1,Caption="1"});
            return result;
        }

        /// <summary>
        /// Types 2 and 3 have their own captions. Type 1 and any other number fall to the
        /// percentage caption, the same fallback Prepare applies by forcing types outside 1..3 to
        /// 1.
        /// </summary>
        public static string DiscountCaption(int type)
        {
            switch(type){case 2:return "Valor"; case 3:return "Preço unitário"; default:return "Percentagem";}
        }

        /// <summary>
        /// Uses the same mapping as DiscountCaption, as a short badge.
        /// </summary>
        public static string DiscountBadge(int type)
        {
            switch(type){case 2:return "EUR"; case 3:return "PRC"; default:return "%";}
        }

        /// <summary>
        /// Does nothing unless app is a SmartApp with a connection string and projectId is above 0.
        /// If the sample already exists, matched by description or by SampleLayoutId, it only hands
        /// over to ReplaceShippedSample. Otherwise it inserts the embedded package and links it
        /// into the tree. Every error is swallowed, so callers carry on without a sample.
        /// </summary>
        public static void EnsureSampleLayout(ISmartApp app,int projectId)
        {
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrEmpty(concrete._connectionString)||projectId<=0)return;
            try
            {
                if(new SQLUtility(app).GetDataTable("SELECT TOP 1 ItemID FROM UX_SD_RepoItems WHERE [Description] = 'MarkDownSample' OR ItemID = '"+SampleLayoutId+"'").Rows.Count>0)
                {
                    ReplaceShippedSample(concrete);
                    return;
                }
                using(Stream resource=Assembly.GetExecutingAssembly().GetManifestResourceStream("BravaVan.Sage50c.MarkDownSample.layout.json"))
                {
                    if(resource==null)return;
                    string text;
                    using(StreamReader reader=new StreamReader(resource))text=reader.ReadToEnd();
                    JObject json=JObject.Parse(text);
                    // FileContent is base64 in the package, and a missing value decodes to an
                    // empty array. Type defaults to a label project, and a missing timestamp
                    // becomes the current UTC ticks.
                    byte[] content=Convert.FromBase64String((string)json["FileContent"]??string.Empty);
                    string descriptor=(string)json["Descriptor"]??string.Empty;
                    string type=(string)json["Type"]??"ll/project/lbl";
                    long timestamp=json["TimestampUTC"]!=null?(long)json["TimestampUTC"]:DateTime.UtcNow.Ticks;
                    // The preview holds one sample row under "label". Its field names match the
                    // columns of DefaultQuery. Its dates are today and today plus seven days.
                    string preview="{\"label\":[{\"ItemID\":\"123\",\"Description\":\"Artigo exemplo\",\"UnitOfSaleID\":\"UNI\",\"TaxIncludedPrice\":10.00,\"Barcode\":\"#EXEMP-123\",\"Discount\":10,\"PriceLine\":1,\"StartDate\":\""+DateTime.Today.ToString("yyyy-MM-dd")+"\",\"EndDate\":\""+DateTime.Today.AddDays(7).ToString("yyyy-MM-dd")+"\",\"decimal_value\":0}]}";
                    using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
                    using(SqlCommand command=connection.CreateCommand())
                    {
                        connection.Open();
                        command.CommandText="INSERT INTO UX_SD_RepoItems (ItemID, [Type], Descriptor, TimestampUTC, FileContent, ProjectID, JsonToSave, Description) VALUES (@ItemID, @Type, @Descriptor, @TimestampUTC, @FileContent, @ProjectID, @JsonToSave, @Description)";
                        command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=SampleLayoutId;
                        command.Parameters.Add("@Type",SqlDbType.VarChar,200).Value=type;
                        command.Parameters.Add("@Descriptor",SqlDbType.VarChar,-1).Value=descriptor;
                        command.Parameters.Add("@TimestampUTC",SqlDbType.BigInt).Value=timestamp;
                        command.Parameters.Add("@FileContent",SqlDbType.VarBinary,-1).Value=content;
                        command.Parameters.Add("@ProjectID",SqlDbType.Int).Value=projectId;
                        command.Parameters.Add("@JsonToSave",SqlDbType.VarChar,-1).Value=preview;
                        command.Parameters.Add("@Description",SqlDbType.VarChar,500).Value=SampleLayoutName;
                        command.ExecuteNonQuery();
                        // The command is reused, so its parameters are cleared first. The
                        // tree-link statement then carries only @ItemID and @TreeID.
                        command.Parameters.Clear();
                        // The IF NOT EXISTS guard keeps at most one tree link per repository item.
                        // The project id is used as the TreeViewID.
                        command.CommandText="IF NOT EXISTS (SELECT 1 FROM UX_SD_SmartLabel_TreeView_RepoItems WHERE RepoItemID = @ItemID) INSERT INTO UX_SD_SmartLabel_TreeView_RepoItems (TreeViewID, RepoItemID) VALUES (@TreeID, @ItemID)";
                        command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=SampleLayoutId;
                        command.Parameters.Add("@TreeID",SqlDbType.Int).Value=projectId;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch{}
        }

        /// <summary>
        /// Blank ids and the sample id, compared without case, are refused before any database
        /// work. The tree link is removed and tag rows using the layout get LayoutID NULL. The
        /// repository row is then deleted only if it is a label or card project. When no such row
        /// is deleted, for example for an ll/project/lst item, an exception is thrown.
        /// </summary>
        public static void DeleteLayout(ISmartApp app,string itemId)
        {
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrEmpty(concrete._connectionString))throw new InvalidOperationException("A ligação à base de dados ainda não está pronta.");
            if(string.IsNullOrWhiteSpace(itemId)||string.Equals(itemId.Trim(),SampleLayoutId,StringComparison.OrdinalIgnoreCase))throw new InvalidOperationException("O MarkDownSample não pode ser apagado. Use Repor para voltar ao desenho original.");
            EnsureTables(app);
            using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
            using(SqlCommand command=connection.CreateCommand())
            {
                connection.Open();
                // One @ItemID parameter is shared by all three statements that follow.
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=itemId.Trim();
                command.CommandText="DELETE FROM UX_SD_SmartLabel_TreeView_RepoItems WHERE RepoItemID = @ItemID";
                command.ExecuteNonQuery();
                command.CommandText="UPDATE dbo.UX_SD_Tools_Header_Tag SET LayoutID = NULL WHERE LayoutID = @ItemID";
                command.ExecuteNonQuery();
                command.CommandText="DELETE FROM UX_SD_RepoItems WHERE ItemID = @ItemID AND [Type] IN ('ll/project/lbl', 'll/project/crd')";
                if(command.ExecuteNonQuery()==0)throw new InvalidOperationException("Não foi possível apagar o modelo.");
            }
        }

        /// <summary>
        /// EnsureSampleLayout runs first so the sample row exists when projectId is above 0. Its
        /// content, descriptor, description and timestamp are then overwritten from the embedded
        /// package. An unreadable package, or an update that matches no row, throws.
        /// </summary>
        public static void RestoreSample(ISmartApp app,int projectId)
        {
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrEmpty(concrete._connectionString))throw new InvalidOperationException("A ligação à base de dados ainda não está pronta.");
            EnsureSampleLayout(app,projectId);
            byte[] content;string descriptor;
            if(!TryReadEmbeddedLayout(out content,out descriptor)||content==null||content.Length==0)throw new InvalidOperationException("O desenho original não está disponível.");
            using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
            using(SqlCommand command=connection.CreateCommand())
            {
                connection.Open();
                command.CommandText="UPDATE UX_SD_RepoItems SET FileContent = @FileContent, Descriptor = @Descriptor, Description = @Description, TimestampUTC = @TimestampUTC WHERE ItemID = @ItemID";
                command.Parameters.Add("@FileContent",SqlDbType.VarBinary,-1).Value=content;
                command.Parameters.Add("@Descriptor",SqlDbType.VarChar,-1).Value=descriptor??string.Empty;
                command.Parameters.Add("@Description",SqlDbType.VarChar,500).Value=SampleLayoutName;
                command.Parameters.Add("@TimestampUTC",SqlDbType.BigInt).Value=DateTime.UtcNow.Ticks;
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=SampleLayoutId;
                if(command.ExecuteNonQuery()==0)throw new InvalidOperationException("Não foi possível repor o MarkDownSample.");
            }
        }

        /// <summary>
        /// Reads the stored sample. When it has at least 4 bytes, it is decoded as UTF-16 text and
        /// searched for two marker strings. If neither marker is found, the method returns and the
        /// stored layout is left alone. Content that is missing, or shorter than 4 bytes, is
        /// overwritten from the package. Unlike RestoreSample, the Description column is not
        /// touched, and every error is swallowed.
        /// </summary>
        static void ReplaceShippedSample(SmartApp concrete)
        {
            try
            {
                // Só corrige o modelo inicial antigo. Preserva qualquer estilo/layout que o utilizador tenha guardado.
                LayoutFile current=ReadLayout(concrete,SampleLayoutId);
                if(current!=null&&current.FileContent!=null&&current.FileContent.Length>=4)
                {
                    byte[] old=current.FileContent;
                    // Skips a leading FF FE byte-order mark, so it is not decoded as a character.
                    int start=old[0]==0xFF&&old[1]==0xFE?2:0;
                    string xml=System.Text.Encoding.Unicode.GetString(old,start,old.Length-start);
                    bool oldField=xml.IndexOf("label.UnitOfSaleID)",StringComparison.Ordinal)>=0;
                    bool oldProject=xml.IndexOf("LL.ProjectDescription=testess",StringComparison.Ordinal)>=0;
                    if(!oldField&&!oldProject)return;
                }
                byte[] content;string descriptor;
                if(!TryReadEmbeddedLayout(out content,out descriptor))return;
                using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
                using(SqlCommand command=connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText="UPDATE UX_SD_RepoItems SET FileContent = @FileContent, Descriptor = @Descriptor, TimestampUTC = @TimestampUTC WHERE ItemID = @ItemID";
                    command.Parameters.Add("@FileContent",SqlDbType.VarBinary,-1).Value=content;
                    command.Parameters.Add("@Descriptor",SqlDbType.VarChar,-1).Value=descriptor??string.Empty;
                    command.Parameters.Add("@TimestampUTC",SqlDbType.BigInt).Value=DateTime.UtcNow.Ticks;
                    command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=SampleLayoutId;
                    command.ExecuteNonQuery();
                }
            }
            catch{}
        }

        /// <summary>
        /// Preenche um projeto antigo que tenha ficado sem corpo. Se já existir XML, nunca sobrepõe.
        /// </summary>
        public static bool EnsureProjectContent(ISmartApp app,string itemId)
        {
            // Returns false without writing when app is not a SmartApp with a connection string,
            // the id is blank, or the embedded project is unavailable.
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrWhiteSpace(concrete._connectionString)||string.IsNullOrWhiteSpace(itemId))return false;
            byte[] content;string preview;
            if(!TryReadSampleProject(out content,out preview)||content==null||content.Length==0)return false;
            using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
            using(SqlCommand command=connection.CreateCommand())
            {
                connection.Open();
                command.CommandText="SELECT DATALENGTH(FileContent) FROM UX_SD_RepoItems WHERE ItemID = @ItemID";
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=itemId.Trim();
                object size=command.ExecuteScalar();
                // A positive DATALENGTH means the row already has content, so nothing is written.
                // When no row matches, ExecuteScalar gives null and the UPDATE runs. It then
                // affects 0 rows, so the method returns false.
                if(size!=null&&size!=DBNull.Value&&Convert.ToInt32(size,CultureInfo.InvariantCulture)>0)return false;
                command.Parameters.Clear();
                // The CASE keeps any existing JsonToSave and fills it from the package only when
                // it is NULL or empty.
                command.CommandText="UPDATE UX_SD_RepoItems SET FileContent = @FileContent, JsonToSave = CASE WHEN JsonToSave IS NULL OR DATALENGTH(JsonToSave) = 0 THEN @JsonToSave ELSE JsonToSave END, TimestampUTC = @TimestampUTC WHERE ItemID = @ItemID";
                command.Parameters.Add("@FileContent",SqlDbType.VarBinary,-1).Value=content;
                command.Parameters.Add("@JsonToSave",SqlDbType.VarChar,-1).Value=preview??string.Empty;
                command.Parameters.Add("@TimestampUTC",SqlDbType.BigInt).Value=DateTime.UtcNow.Ticks;
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=itemId.Trim();
                return command.ExecuteNonQuery()>0;
            }
        }

        /// <summary>
        /// Recupera o XML original do pacote embebido para projetos antigos criados sem corpo.
        /// </summary>
        static bool TryReadSampleProject(out byte[] file,out string preview)
        {
            // The file comes from TryReadEmbeddedLayout. The resource is then read a second time
            // for its JsonToSave field. If that second read fails, the method still returns true
            // with an empty preview, as long as the file bytes were obtained.
            file=null;preview=string.Empty;
            string descriptor;
            if(!TryReadEmbeddedLayout(out file,out descriptor))return false;
            try
            {
                using(Stream resource=Assembly.GetExecutingAssembly().GetManifestResourceStream("BravaVan.Sage50c.MarkDownSample.layout.json"))
                using(StreamReader reader=new StreamReader(resource))
                {
                    JObject json=JObject.Parse(reader.ReadToEnd());
                    preview=(string)json["JsonToSave"]??string.Empty;
                }
                return true;
            }
            catch{preview=string.Empty;return file!=null&&file.Length>0;}
        }

        /// <summary>
        /// Succeeds only when the package yields a non-empty byte array. A missing resource, bad
        /// JSON, bad base64 or a missing FileContent (decoded from an empty string to an empty
        /// array) all give false.
        /// </summary>
        static bool TryReadEmbeddedLayout(out byte[] file,out string descriptor)
        {
            file=null;descriptor=string.Empty;
            try
            {
                using(Stream resource=Assembly.GetExecutingAssembly().GetManifestResourceStream("BravaVan.Sage50c.MarkDownSample.layout.json"))
                {
                    if(resource==null)return false;
                    string text;using(StreamReader reader=new StreamReader(resource))text=reader.ReadToEnd();
                    JObject json=JObject.Parse(text);
                    file=Convert.FromBase64String((string)json["FileContent"]??string.Empty);
                    descriptor=(string)json["Descriptor"]??string.Empty;
                    return file!=null&&file.Length>0;
                }
            }
            catch{return false;}
        }

        /// <summary>
        /// Seeds the sample first, so it can appear in the list. The layout type is mapped by
        /// RepoType. ProjectID 0 rows are listed alongside the given project's rows. If that query
        /// throws, the list is read without the project filter. Rows with an empty id are dropped.
        /// </summary>
        public static List<LayoutOption> LoadLayouts(ISmartApp app,string layoutType,int projectId)
        {
            EnsureSampleLayout(app,projectId);
            List<LayoutOption> result=new List<LayoutOption>();
            string type=RepoType(layoutType);
            SQLUtility sql=new SQLUtility(app);
            DataTable rows;
            try{rows=sql.GetDataTable("SELECT CONVERT(varchar(100), ItemID), [Description] FROM UX_SD_RepoItems WHERE [Type] = '"+type+"' AND ProjectID IN (0, "+projectId.ToString(CultureInfo.InvariantCulture)+") ORDER BY [Description]");}
            catch{rows=sql.GetDataTable("SELECT CONVERT(varchar(100), ItemID), [Description] FROM UX_SD_RepoItems WHERE [Type] = '"+type+"' ORDER BY [Description]");}
            foreach(DataRow row in rows.Rows)
            {
                string id=Cell(row,0);
                if(id.Length>0)result.Add(new LayoutOption{Id=id,Caption=Cell(row,1)});
            }
            return result;
        }

        /// <summary>
        /// Lists label and card projects together and keeps each row's repository type so callers
        /// can tell them apart. This read has no fallback query, so its errors reach the caller.
        /// </summary>
        public static List<LayoutOption> LoadAllLayouts(ISmartApp app, int projectId)
        {
            EnsureSampleLayout(app,projectId);
            List<LayoutOption> result=new List<LayoutOption>();
            DataTable rows=new SQLUtility(app).GetDataTable("SELECT CONVERT(varchar(100), ItemID), [Description], [Type] FROM UX_SD_RepoItems WHERE ProjectID IN (0, "+projectId.ToString(CultureInfo.InvariantCulture)+") AND [Type] IN ('ll/project/lbl', 'll/project/crd') ORDER BY [Description]");
            foreach(DataRow row in rows.Rows)
            {
                string id=Cell(row,0);
                if(id.Length>0)result.Add(new LayoutOption{Id=id,Caption=Cell(row,1),RepoType=Cell(row,2)});
            }
            return result;
        }

        /// <summary>
        /// Gives null when ReadLayout finds no row or has no connection. Newtonsoft writes the
        /// FileContent byte array as a base64 string.
        /// </summary>
        public static string ExportLayout(ISmartApp app,string itemId)
        {
            LayoutFile item=ReadLayout(app,itemId);
            return item!=null?JsonConvert.SerializeObject(item):null;
        }

        /// <summary>
        /// Null or empty JSON, or a package without content, throws before any database work. A
        /// blank ItemID gets a new GUID, and a blank description becomes "Modelo importado".
        /// </summary>
        public static string ImportLayout(ISmartApp app,int projectId,string json)
        {
            LayoutFile item=JsonConvert.DeserializeObject<LayoutFile>(json??string.Empty);
            if(item==null||item.FileContent==null||item.FileContent.Length==0)throw new InvalidOperationException("O ficheiro não tem um modelo List & Label.");
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrEmpty(concrete._connectionString))throw new InvalidOperationException("A ligação à base de dados ainda não está pronta.");
            string id=string.IsNullOrWhiteSpace(item.ItemID)?Guid.NewGuid().ToString():item.ItemID.Trim();
            string name=string.IsNullOrWhiteSpace(item.Description)?"Modelo importado":item.Description.Trim();
            // When the id is already used, a new GUID and a " - cópia" suffix are applied.
            // Importing the same file twice therefore gives two rows.
            if(LayoutExists(app,id))
            {
                // Importar o mesmo pacote não duplica nem sobrepõe silenciosamente um modelo existente.
                id=Guid.NewGuid().ToString();
                name+=" - cópia";
            }
            string type=string.IsNullOrWhiteSpace(item.Type)?"ll/project/lbl":item.Type.Trim();
            using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
            using(SqlCommand command=connection.CreateCommand())
            {
                connection.Open();
                command.CommandText="INSERT INTO UX_SD_RepoItems (ItemID, [Type], Descriptor, TimestampUTC, FileContent, ProjectID, JsonToSave, Description) VALUES (@ItemID, @Type, @Descriptor, @TimestampUTC, @FileContent, @ProjectID, @JsonToSave, @Description)";
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=id;
                command.Parameters.Add("@Type",SqlDbType.VarChar,200).Value=type;
                command.Parameters.Add("@Descriptor",SqlDbType.VarChar,-1).Value=item.Descriptor??string.Empty;
                // A timestamp of 0 in the package is replaced by the current UTC ticks.
                command.Parameters.Add("@TimestampUTC",SqlDbType.BigInt).Value=item.TimestampUTC==0?DateTime.UtcNow.Ticks:item.TimestampUTC;
                command.Parameters.Add("@FileContent",SqlDbType.VarBinary,-1).Value=item.FileContent;
                command.Parameters.Add("@ProjectID",SqlDbType.Int).Value=projectId;
                command.Parameters.Add("@JsonToSave",SqlDbType.VarChar,-1).Value=item.JsonToSave??string.Empty;
                // The name is clipped to 500 characters, the size declared for the @Description
                // parameter.
                command.Parameters.Add("@Description",SqlDbType.VarChar,500).Value=Clip(name,500);
                command.ExecuteNonQuery();
                command.Parameters.Clear();
                command.CommandText="IF NOT EXISTS (SELECT 1 FROM UX_SD_SmartLabel_TreeView_RepoItems WHERE RepoItemID = @ItemID) INSERT INTO UX_SD_SmartLabel_TreeView_RepoItems (TreeViewID, RepoItemID) VALUES (@TreeID, @ItemID)";
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=id;
                command.Parameters.Add("@TreeID",SqlDbType.Int).Value=projectId;
                command.ExecuteNonQuery();
            }
            return id;
        }

        /// <summary>
        /// Counts repository rows with exactly this ItemID. The id is quoted through Esc.
        /// </summary>
        static bool LayoutExists(ISmartApp app,string itemId)
        {
            DataTable rows=new SQLUtility(app).GetDataTable("SELECT COUNT(*) FROM UX_SD_RepoItems WHERE ItemID = '"+Esc(itemId)+"'");
            return rows.Rows.Count>0&&ToInt(rows.Rows[0][0])>0;
        }

        /// <summary>
        /// Returns null when there is no SmartApp connection string or no matching row. DBNull
        /// columns become empty strings, 0, or an empty byte array, so callers such as
        /// ReplaceShippedSample can read FileContent.Length directly.
        /// </summary>
        static LayoutFile ReadLayout(ISmartApp app,string itemId)
        {
            SmartApp concrete=app as SmartApp;
            if(concrete==null||string.IsNullOrEmpty(concrete._connectionString))return null;
            using(SqlConnection connection=new SqlConnection(SQLUtility.GetPropertiesFromConnectionString(concrete._connectionString).ToString()))
            using(SqlCommand command=connection.CreateCommand())
            {
                connection.Open();
                command.CommandText="SELECT ItemID, [Type], Descriptor, TimestampUTC, FileContent, ProjectID, JsonToSave, Description FROM UX_SD_RepoItems WHERE ItemID = @ItemID";
                command.Parameters.Add("@ItemID",SqlDbType.VarChar,200).Value=itemId??string.Empty;
                using(SqlDataReader reader=command.ExecuteReader())
                {
                    if(!reader.Read())return null;
                    return new LayoutFile{ItemID=reader.IsDBNull(0)?string.Empty:Convert.ToString(reader.GetValue(0)),Type=reader.IsDBNull(1)?string.Empty:Convert.ToString(reader.GetValue(1)),Descriptor=reader.IsDBNull(2)?string.Empty:Convert.ToString(reader.GetValue(2)),TimestampUTC=reader.IsDBNull(3)?0:Convert.ToInt64(reader.GetValue(3),CultureInfo.InvariantCulture),FileContent=reader.IsDBNull(4)?new byte[0]:(byte[])reader.GetValue(4),ProjectID=reader.IsDBNull(5)?0:Convert.ToInt32(reader.GetValue(5),CultureInfo.InvariantCulture),JsonToSave=reader.IsDBNull(6)?string.Empty:Convert.ToString(reader.GetValue(6)),Description=reader.IsDBNull(7)?string.Empty:Convert.ToString(reader.GetValue(7))};
                }
            }
        }

        /// <summary>
        /// Runs the given SQL text as is through SQLUtility.GetDataTable, with 60 passed as its
        /// second argument.
        /// </summary>
        public static DataTable Query(ISmartApp app,string command)
        {
            return new SQLUtility(app).GetDataTable(command,60);
        }

        /// <summary>
        /// "card" is checked before "list", so "cardlist" gives "card". "crd" gives "card" and
        /// "lst" gives "list". Anything else, including null or "", gives "label".
        /// </summary>
        public static string NormalizeType(string value)
        {
            string normalized=(value??string.Empty).Trim().ToLowerInvariant();
            if(normalized.IndexOf("card",StringComparison.Ordinal)>=0||normalized=="crd")return "card";
            if(normalized.IndexOf("list",StringComparison.Ordinal)>=0||normalized=="lst")return "list";
            return "label";
        }

        public static string RepoType(string layoutType)
        {
            // Maps the normalized type to the repository Type value stored in UX_SD_RepoItems.
            switch(NormalizeType(layoutType)){case "list":return "ll/project/lst"; case "card":return "ll/project/crd"; default:return "ll/project/lbl";}
        }

        /// <summary>
        /// Called by Save before each write. Types outside 1..3 become 1, and a price line of 0 or
        /// below becomes 1. Prefix and Tag are cleared. Days below 1 become 7. Start is reset to
        /// today and End to today plus Days, so 7 days saved today ends seven days from today.
        /// Layout type is forced to label, and blank paths and query get the defaults.
        /// </summary>
        static void Prepare(LabelDef item)
        {
            if(item.DiscountType<1||item.DiscountType>3)item.DiscountType=1;
            if(item.PriceLineId<=0)item.PriceLineId=1;
            item.Prefix=string.Empty;
            item.Tag=string.Empty;
            if(item.Days<1)item.Days=7;
            item.Start=DateTime.Today;
            item.End=DateTime.Today.AddDays(item.Days);
            item.LayoutType="label";
            if(string.IsNullOrWhiteSpace(item.PathToLayout))item.PathToLayout=DefaultLayouts;
            if(string.IsNullOrWhiteSpace(item.PathToRequest))item.PathToRequest=DefaultRequest;
            if(string.IsNullOrWhiteSpace(item.Query))item.Query=DefaultQuery;
        }

        /// <summary>
        /// Counts tag rows with this tag, clipped to 6 characters, other than the row whose id is
        /// tagId. Passing 0 checks every row.
        /// </summary>
        static bool TagTaken(SQLUtility sql,string tag,int tagId)
        {
            DataTable rows=sql.GetDataTable("SELECT COUNT(*) FROM dbo.UX_SD_Tools_Header_Tag WHERE tag = '"+Esc(Clip(tag,6))+"' AND id <> "+tagId.ToString(CultureInfo.InvariantCulture));
            return rows.Rows.Count>0&&ToInt(rows.Rows[0][0])>0;
        }

        static string Cell(DataRow row,int index)
        {
            // A null row or a DBNull cell gives an empty string, so callers can use Length and
            // Trim without null checks.
            return row==null||row.IsNull(index)?string.Empty:Convert.ToString(row[index])??string.Empty;
        }

        static int ToInt(object value)
        {
            // Values are parsed from their invariant string form. Non-integer text such as "3.5",
            // a bool, or DBNull all give 0.
            if(value==null||value==DBNull.Value)return 0;
            int parsed;
            return int.TryParse(Convert.ToString(value,CultureInfo.InvariantCulture),NumberStyles.Integer,CultureInfo.InvariantCulture,out parsed)?parsed:0;
        }

        static decimal ToDecimal(object value)
        {
            // NumberStyles.Number accepts a sign, a '.' decimal point and ',' group separators.
            // Unparsable input gives 0.
            if(value==null||value==DBNull.Value)return 0M;
            decimal parsed;
            return decimal.TryParse(Convert.ToString(value,CultureInfo.InvariantCulture),NumberStyles.Number,CultureInfo.InvariantCulture,out parsed)?parsed:0M;
        }

        // Só usado para legado sem validDays: não calcula validade por aproximação a mais (31/Mar a 1/Abr = 1, não 2).
        static int DaysBetween(DateTime start,DateTime end)
        {
            // Times of day are dropped, so a start and end on consecutive days give 1. A span of
            // zero or less falls back to 7, the same default Prepare uses.
            int days=(int)(end.Date-start.Date).TotalDays;
            return days>=1?days:7;
        }

        static DateTime ToDate(object value)
        {
            // DBNull or unparsable text gives today. A parsed value keeps only its date part.
            if(value==null||value==DBNull.Value)return DateTime.Today;
            DateTime parsed;
            return DateTime.TryParse(Convert.ToString(value,CultureInfo.InvariantCulture),CultureInfo.InvariantCulture,DateTimeStyles.None,out parsed)?parsed.Date:DateTime.Today;
        }

        static bool ToBool(object value)
        {
            // The status bit column arrives as bool and is returned directly. Other values count
            // as true only when they are "1" or "true" in any case.
            if(value==null||value==DBNull.Value)return false;
            if(value is bool)return (bool)value;
            return Convert.ToString(value,CultureInfo.InvariantCulture)=="1"||string.Equals(Convert.ToString(value),"true",StringComparison.OrdinalIgnoreCase);
        }

        static string Clip(string value,int max)
        {
            // Null becomes empty. Longer text is cut to its first max characters, with no
            // trimming.
            string text=value??string.Empty;
            return text.Length<=max?text:text.Substring(0,max);
        }

        static string Esc(string value)
        {
            // Doubles each single quote, so the value can sit inside a '...' SQL literal built by
            // concatenation. Null becomes an empty string.
            return (value??string.Empty).Replace("'","''");
        }
    }
}
