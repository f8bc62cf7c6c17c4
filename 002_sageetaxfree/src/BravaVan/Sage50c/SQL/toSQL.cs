using System;
using System.Collections.Generic;
using S50cData22;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.SQL
{
    /// <summary>
    /// Leituras e escritas simples nas tabelas do Sage, as mesmas do FormService.
    /// </summary>
    public class toSQL
    {
        private readonly ISmartApp SmartApp;

        public toSQL(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public class SQLBuilderTextKey
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Upsert on UX_SD_ExtraData keyed on (Key1, Key2, EntityID, Entity); false on any error.
        /// </summary>
        public bool WriteExtraData(string Entity, string EntityID, string Key1, string Key2, string Value, string OtherValue)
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

                var rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(SQL);

                var strsql = "INSERT INTO UX_SD_ExtraData (key1,key2,EntityID,Entity,Value,OtherValue,DtAlt,UserAlt,WorkstationID, SessionID) values ('" + EscapeSql(Key1) + "','" + EscapeSql(Key2) + "','" + EscapeSql(EntityID) + "','" + EscapeSql(Entity) + "','" + EscapeSql(Value) + "','" + EscapeSql(OtherValue) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SmartApp.Engine.SystemSettings.User.UserID.ToString() + "','" + SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID.ToString() + "','" + SmartApp.Engine.SystemSettings.TillSession.SessionID.ToString() + "')";
                if (!rs.EOF)
                {
                    strsql = "UPDATE UX_SD_ExtraData SET Value = '" + EscapeSql(Value) + "', OtherValue = '" + EscapeSql(OtherValue) + "', DtAlt = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', UserAlt = '" + SmartApp.Engine.SystemSettings.User.UserID.ToString() + "', WorkstationID = '" + SmartApp.Engine.SystemSettings.WorkstationInfo.WorkstationID.ToString() + "', SessionID = '" + SmartApp.Engine.SystemSettings.TillSession.SessionID.ToString() + "' WHERE key1 = '" + EscapeSql(Key1) + "' AND key2 = '" + EscapeSql(Key2) + "' AND EntityID = '" + EscapeSql(EntityID) + "' AND Entity = '" + EscapeSql(Entity) + "'";
                }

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
        /// Returns the first matching row's field as text, or "" when nothing matches.
        /// </summary>
        public string SearchDatabase(string Table, List<SQLBuilderTextKey> values, string FieldReturn)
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
    }
}
