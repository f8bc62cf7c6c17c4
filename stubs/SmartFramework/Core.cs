// Stand-in for the maker's SmartFramework (not obtainable): logging, data access (Dapper over the
// host's connection), encryption and the small models BravaVan uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dapper;
using SmartFramework.Core.Interfaces;

namespace SmartFramework.Core
{
    public class Logger
    {
        void Write(string level, string message) => Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message);
        public void Debug(string message) => Write("DEBUG", message);
        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);
    }

    public class LogController
    {
        readonly Logger logger;
        public LogController(Logger logger) { this.logger = logger; }
        public void RegisterError(Exception ex) => logger.Error(ex.ToString());
    }
}

namespace SmartFramework.Core.Interfaces
{
    /// <summary>Data access on the host's database.</summary>
    public interface IDTO
    {
        IDbConnection OpenConnection();
    }
}

namespace SmartFramework.Core
{
    class DTO : IDTO
    {
        readonly Sage50c.Controllers.Engine engine;
        public DTO(Sage50c.Controllers.Engine engine) { this.engine = engine; }
        public IDbConnection OpenConnection() => engine.DataManager.MainProvider.OpenConnection();
    }
}

namespace SmartFramework.Core.Extensions
{
    public static class DtoExtensions
    {
        public static List<T> Query<T>(this IDTO dto, string sql, object param = null, int? commandTimeout = null)
        {
            using (var connection = dto.OpenConnection())
                return connection.Query<T>(sql, param, commandTimeout: commandTimeout).ToList();
        }
    }
}

namespace SmartFramework.Core.Utilities
{
    /// <summary>AES-256 (key = SHA-256 of the key text); output is Base64 of IV + cipher text.</summary>
    public static class CryptoUtility
    {
        public const string GenericKey = "SmartFramework.GenericKey";

        static Aes Create(string key)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create()) aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        public static string Encrypt(string text, string key)
        {
            using (var aes = Create(key))
            using (var output = new MemoryStream())
            {
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Create(key))
            {
                var iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }
    }
}

namespace SmartFramework.Core.Models
{
    public class ComboboxItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
        public override string ToString() => Text;
    }

    /// <summary>Result of GetAssociateTag: the line to add for a tag.</summary>
    public class TagResponse
    {
        public bool Success { get; set; }
        public S50cBO22.ItemTransactionDetail TagItemDetail { get; set; }
    }
}

namespace SmartFramework.Core.Localization
{
    public static class Global
    {
        public const string LabelDDConfiguration = "Configuração";
    }
}
