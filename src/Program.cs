using System;
using System.Windows.Forms;

namespace QuadeRio
{
    static class Program
    {
        /// <summary>
        /// The entry point: the wizard is the program's only window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both settings must precede creating any window, or the second one throws.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Wizard());
        }
    }
}
