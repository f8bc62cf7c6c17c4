using System;
using System.Windows.Forms;

namespace BravaVan.Service
{
    static class Program
    {
        /// <summary>
        /// Windows Forms and its common dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args) { Application.Run(new FormService(args)); }
    }
}
