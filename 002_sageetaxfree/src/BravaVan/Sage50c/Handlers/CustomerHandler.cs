using System;
using S50cBL22;
using SmartFramework.Sage50c.Interfaces;

namespace BravaVan.Sage50c.Handlers
{
    /// <summary>
    /// Keeps the customer window's events while the add-in runs; no job of its own.
    /// </summary>
    class CustomerHandler : IDisposable
    {
        ExtenderEvents myEvents;

        public ISmartApp SmartApp { get; set; }

        public CustomerHandler(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public void SetEventHandler(ExtenderEvents e)
        {
            myEvents = e;
        }

        public void Dispose()
        {
            myEvents = null;
        }
    }
}
