using System;
using System.Windows.Forms;

namespace Magellano
{
    static class Program
    {
        /// <summary>
        /// The program's start: MainForm reads the command line itself (ParseArguments).
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
