using System;
using System.Windows.Forms;

namespace DorraRia.MyMessenger
{
    public class App
    {
        /// <summary>
        /// Windows Forms requires the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain());
        }

        /// <summary>
        /// The product name, shown as the title of the main window and of every message box.
        /// </summary>
        public static string Name = "My Messenger";
    }
}
