using System.Drawing;

namespace BravaVan.Sage50c.Properties
{
    /// <summary>
    /// Recursos do add-in: a consulta de origem por omissão e as imagens dos botões (em branco).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// JSON with QuerySQL and FieldsQuery, the column aliases the providers' field map offers.
        /// </summary>
        internal static string DefaultQuerySQL =>
            "{\"QuerySQL\":\"select I.ItemID as 'ItemID', ITN.ShortDescription as 'DescricaoCurta', ITN.Description as 'Descricao', I.BarCode as 'CodigoBarras' from item I INNER JOIN ItemNames ITN ON I.ItemID=ITN.ItemID and ITN.LanguageID='PTG'\"," +
            "\"FieldsQuery\":[\"Store_Code\",\"ItemID\",\"CampoExtra1\",\"CampoExtra2\",\"CampoExtra3\",\"DescricaoCurta\",\"Descricao\",\"StockDisponivel\",\"UnidadeDeMedida\",\"CodigoBarras\",\"PesoBruto\",\"BinLocation\",\"PrecoVendaCIVA\",\"AxLxC\",\"PrecoCapacidade\",\"PrecoCampanha\",\"DataFimCampanha\",\"DataPreco\",\"IVA\",\"StockMinimo\",\"Ingredientes\"]}";

        internal static Bitmap Search_001_16 => new Bitmap(16, 16);

        internal static Bitmap Close1 => new Bitmap(16, 16);
    }
}
