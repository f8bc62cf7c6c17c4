// Stand-in for the maker's SmartFramework (not obtainable): the application object BravaVan's parts share.
namespace SmartFramework.Sage50c.Interfaces
{
    public interface ISmartApp
    {
    }
}

namespace SmartFramework.Sage50c
{
    public class SmartApp : Interfaces.ISmartApp
    {
        /// <summary>The Sage product that runs the application (the service's config argument names it).</summary>
        public enum SageProduct { Sage50c, Sage50cPOS }
    }
}
