using S50cData22;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;

namespace BravaVan.Tests
{
    /// <summary>
    /// A temp folder with its own copy of the sample company (stubs/Sage50c/sample.sql), whose
    /// BravaVan settings point at the given label server. SAGE50C_DB names it while the test runs.
    /// </summary>
    public class Sample : IDisposable
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Sample).Assembly.Location);
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A new GUID folder per instance, so no two samples share a database.
        /// </summary>
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bv" + Guid.NewGuid().ToString("N"))).FullName;
        public string Db => Path.Combine(Folder, "sage.db");

        public Sample(string labelServerRoot)
        {
            // Set first: the DataProvider used by Execute and Rows opens the file this names. The
            // variable is process-wide, so the latest Sample wins.
            Environment.SetEnvironmentVariable("SAGE50C_DB", Db);
            Execute(File.ReadAllText(Path.Combine(Root, "stubs", "Sage50c", "sample.sql")));
            // Points the sample's settings at the test's label server instead of the address
            // written in sample.sql.
            Execute("UPDATE ConfGeneric SET SettingValue = replace(SettingValue, 'http://127.0.0.1:8085', @root)", ("@root", labelServerRoot));
        }

        private static string FindRoot()
        {
            var dir = Bin;
            while (!File.Exists(Path.Combine(dir, "BravaVan.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Execute(string sql, params (string name, object value)[] parameters)
        {
            // A connection per call; none is kept open between statements.
            using (var connection = new DataProvider().OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                foreach (var (name, value) in parameters)
                {
                    var p = command.CreateParameter();
                    p.ParameterName = name;
                    p.Value = value;
                    command.Parameters.Add(p);
                }
                command.ExecuteNonQuery();
            }
        }

        public List<object[]> Rows(string sql)
        {
            var rows = new List<object[]>();
            using (var connection = new DataProvider().OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        /// <summary>
        /// Null when the file was never written, which the tests check for.
        /// </summary>
        public string FileText(string name) => File.Exists(Path.Combine(Folder, name)) ? File.ReadAllText(Path.Combine(Folder, name)) : null;

        /// <summary>Runs a program of the project under Mono in the sample's folder, as its README start does.</summary>
        public int Run(string exe, params string[] args)
        {
            // Arguments are joined with spaces unquoted, so one holding a space would split.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                WorkingDirectory = Folder,
            };
            // The child process gets this sample's database explicitly.
            info.EnvironmentVariables["SAGE50C_DB"] = Db;
            using (var process = Process.Start(info))
            {
                // Waits at most 60 seconds, then kills the program and fails.
                if (!process.WaitForExit(60000)) { process.Kill(); throw new TimeoutException(exe + " não terminou"); }
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            // A file still held keeps the folder on disk rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
