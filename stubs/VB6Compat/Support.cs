// Stand-in for Microsoft.VisualBasic.Compatibility.VB6.Support (absent from Mono): twips to
// pixels at 96 dpi (1440 twips per inch, so 15 twips per pixel).
namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public static class Support
    {
        public static double TwipsToPixelsX(double twips) => twips / 15;
        public static double TwipsToPixelsY(double twips) => twips / 15;
    }
}
