using System;
using System.Windows.Forms;

namespace Alpha.EnviaAumentosBrisatix
{
    /// <summary>
    /// STAThread is required for Windows Forms and clipboard or dialog COM components.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Punto de entrada principal de la aplicación.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must be called before any window is created or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmPrincipal());
        }
    }
}
