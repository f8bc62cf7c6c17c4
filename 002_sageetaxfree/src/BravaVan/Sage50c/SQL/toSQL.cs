using System;
using System.Collections.Generic;
using Dapper;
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

        /// <summary>
        /// One equality filter for SearchDatabase: Key is the column name and Value the text that
        /// column must equal.
        /// </summary>
        public class SQLBuilderTextKey
        {
            public string Key { get; set; }
            public string Value { get; set; }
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

                // Any existing row with all four keys switches the statement to UPDATE, and that
                // UPDATE then sets every row carrying those keys.
                var rs = SmartApp.Engine.DataManager.MainProvider.ExecuteSelect(SQL);

                var settings = SmartApp.Engine.SystemSettings;
                var strsql = "INSERT INTO UX_SD_ExtraData (Key1, Key2, EntityID, Entity, Value, OtherValue, DtAlt, UserAlt, WorkstationID, SessionID) VALUES (@Key1, @Key2, @EntityID, @Entity, @Value, @OtherValue, @DtAlt, @UserAlt, @WorkstationID, @SessionID)";
                if (!rs.EOF)
                {
                    strsql = "UPDATE UX_SD_ExtraData SET Value = @Value, OtherValue = @OtherValue, DtAlt = @DtAlt, UserAlt = @UserAlt, WorkstationID = @WorkstationID, SessionID = @SessionID WHERE Key1 = @Key1 AND Key2 = @Key2 AND EntityID = @EntityID AND Entity = @Entity";
                }
                rs.Close();

                using (var connection = SmartApp.DTO.OpenConnection())
                {
                    // DtAlt is sent as local-time text in yyyy-MM-dd HH:mm:ss form, not as a
                    // DateTime. User, workstation and session ids also go as text.
                    connection.Execute(strsql, new
                    {
                        Key1, Key2, EntityID, Entity, Value, OtherValue,
                        DtAlt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        UserAlt = settings.User.UserID.ToString(),
                        WorkstationID = settings.WorkstationInfo.WorkstationID.ToString(),
                        SessionID = settings.TillSession.SessionID.ToString()
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every failure ends here and is only shown on the console, including a missing
                // user, workstation or till session in the settings.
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
                // Only the first matching row is read. An empty text field also returns "", the
                // same as no match.
                var strValue = rs.Fields[FieldReturn].Value.ToString();
                rs.Close();
                return strValue;
            }
            rs.Close();
            return "";
        }
    }
}
