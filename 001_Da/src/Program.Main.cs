using System;
using System.Windows;

namespace Da
{
    public static partial class Program
    {
        /// <summary>
        /// The program's start: creates the WPF application and shows the main window.
        /// </summary>
        [STAThread]
        public static int Main(string[] argv)
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var window = new Window { Title = "Delay Analysis", Width = 1280, Height = 800 };
            return app.Run(window);
        }
    }
}
