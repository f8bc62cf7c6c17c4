using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaVan.Core.Providers
{
    /// <summary>
    /// SoluM label server on the store's premises. URL ("URL Artigos") is the server's common API
    /// root; it has no login, so GetToken only reports whether the server answers.
    /// </summary>
    public class SolusOnPrem : SolusSaaS
    {
        public SolusOnPrem(string url, string url2, string login, string password) : base(url, url2, login, password)
        {
        }

        protected override string CommonUrl => URL.TrimEnd('/');
        protected override string ArticlesUrl => CommonUrl + "/articles";

        public override async Task<(string resultCode, string resultMessage)> GetToken()
        {
            try
            {
                using (var http = new HttpClient())
                {
                    var response = await http.GetAsync(CommonUrl);
                    var status = ((int)response.StatusCode).ToString();
                    return response.IsSuccessStatusCode ? ("OK", status) : ("ERROR", status);
                }
            }
            catch (Exception ex)
            {
                return ("ERROR", ex.Message);
            }
        }
    }
}
