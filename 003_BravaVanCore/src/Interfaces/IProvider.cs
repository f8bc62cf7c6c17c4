/*
 * Defines the contract for a label provider: connection settings and credentials as settable
 * properties, a token request that reports a result code and message, and label, article and
 * template operations scoped by company and mostly by store.
 */
using BravaVan.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaVan.Core.Interfaces
{
    public interface IProvider
    {
        string URL { get; set; }
        string URL2 { get; set; }
        string Login { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Returns a named tuple, so callers get a result code and a message together instead of
        /// the single string the other operations return.
        /// </summary>
        Task<(string resultCode, string resultMessage)> GetToken();
        Task<string> SendNewItem(string company, string storeID, dynamic articleData);
        Task<string> SendAllItems(string company, string storeID, string jsonArticles);
        Task<string> AssignLabel(string company, string storeID, string ArticleList);
        Task<string> UnassignLabel(string company, string storeID, string labelID);
        Task<string> BlinkLabel(string company, string storeID, string jsonData);
        Task<LabelModel> GetLabelInfo(string company, string storeID, string labelID);
        Task<List<TemplateTypeModel>> GetTemplates(string company, string storeID, int width, int height);
        Task<List<string>> GetArticleFieldNames(string company);
        Task<string> UpdateArticleBarcodes(string company,string storeID, string ItemID, List<string> eans);
        Task<string> GetEanMappingFile(string company, string storeID, string filePath);
    }
}
