// Stand-in for Sage 50c's data layer (S50cData22) and ADO (ADODB): SQL runs for real on the
// SQLite file named by the environment setting SAGE50C_DB, through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace S50cData22
{
    public class SQLBuilder
    {
        internal readonly List<KeyValuePair<string, string>> Keys = new List<KeyValuePair<string, string>>();
        public string TableName { get; set; }
        public void AddTextKey(string name, string value) => Keys.Add(new KeyValuePair<string, string>(name, value));
    }

    public class SQLBuilderClass : SQLBuilder { }

    public class DataProvider
    {
        /// <summary>An open connection to SAGE50C_DB; schema.sql first creates any Sage table it lacks.</summary>
        public DbConnection OpenConnection()
        {
            var path = Environment.GetEnvironmentVariable("SAGE50C_DB");
            if (string.IsNullOrWhiteSpace(path)) throw new InvalidOperationException("A variável SAGE50C_DB não indica a base de dados.");
            var connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            using (var schema = new StreamReader(typeof(DataProvider).Assembly.GetManifestResourceStream("Sage50cStub.schema.sql")))
            using (var command = new SqliteCommand(schema.ReadToEnd(), connection))
                command.ExecuteNonQuery();
            return connection;
        }

        public ADODB.Recordset Execute(string sql)
        {
            int affected = 0, options = -1;
            return Execute(sql, ref affected, ref options);
        }

        public ADODB.Recordset Execute(string sql, int recordsAffected, int options) => Execute(sql);

        public ADODB.Recordset Execute(string sql, ref int recordsAffected, ref int options) => Run(sql, null, out recordsAffected);

        public ADODB.Recordset ExecuteSelect(SQLBuilder builder)
        {
            var where = new List<string>();
            for (int i = 0; i < builder.Keys.Count; i++) where.Add(builder.Keys[i].Key + " = @p" + i);
            var sql = "SELECT * FROM " + builder.TableName + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "");
            return Run(sql, builder.Keys, out _);
        }

        ADODB.Recordset Run(string sql, List<KeyValuePair<string, string>> keys, out int recordsAffected)
        {
            using (var connection = OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; keys != null && i < keys.Count; i++)
                {
                    var p = command.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = (object)keys[i].Value ?? DBNull.Value;
                    command.Parameters.Add(p);
                }
                using (var reader = command.ExecuteReader())
                {
                    var rs = new ADODB.Recordset(reader);
                    recordsAffected = reader.RecordsAffected;
                    return rs;
                }
            }
        }
    }

    /// <summary>Status-bar progress: the host would only draw, so these do nothing.</summary>
    public class DataManagerEvents
    {
        public void DBStatusProgress(int value, string text) { }
        public void SingleStatusStart(string id, int captionId, int max) { }
        public void SingleStatusProgressValues(int value, int max) { }
        public void SingleStatusEnd(string id) { }
    }

    public class DataManager
    {
        public DataProvider MainProvider { get; } = new DataProvider();
        public DataManagerEvents Events { get; } = new DataManagerEvents();
    }
}

namespace ADODB
{
    public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }

    /// <summary>A read-ahead recordset: every row of the first result is kept in memory.</summary>
    public class Recordset
    {
        internal readonly List<string> Names = new List<string>();
        internal readonly List<object[]> Rows = new List<object[]>();
        internal int Position;

        internal Recordset(DbDataReader reader)
        {
            for (int i = 0; i < reader.FieldCount; i++) Names.Add(reader.GetName(i));
            while (reader.FieldCount > 0 && reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                Rows.Add(row);
            }
            Fields = new Fields(this);
        }

        public Fields Fields { get; }
        public bool EOF => Position >= Rows.Count;
        public int State { get; private set; } = (int)ObjectStateEnum.adStateOpen;
        /// <summary>
        /// This moves past the end without error, unlike ADO, which raises an error on MoveNext
        /// once EOF is true.
        /// </summary>
        public void MoveNext() => Position++;
        /// <summary>
        /// This only changes State, and the rows stay readable. In ADO, reading the fields of a
        /// closed recordset raises an error.
        /// </summary>
        public void Close() => State = (int)ObjectStateEnum.adStateClosed;
    }

    public class Fields
    {
        readonly Recordset rs;
        internal Fields(Recordset rs) { this.rs = rs; }
        public int Count => rs.Names.Count;
        public Field this[int index] => index >= 0 && index < Count ? new Field(rs, index) : throw new IndexOutOfRangeException("Campo inexistente: " + index);
        public Field this[string name]
        {
            get
            {
                var index = rs.Names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                return index >= 0 ? new Field(rs, index) : throw new IndexOutOfRangeException("Campo inexistente: " + name);
            }
        }
    }

    public class Field
    {
        readonly Recordset rs;
        readonly int index;
        internal Field(Recordset rs, int index) { this.rs = rs; this.index = index; }
        public string Name => rs.Names[index];
        public object Value => !rs.EOF ? rs.Rows[rs.Position][index] : throw new InvalidOperationException("Não há registo actual (EOF).");
    }
}
