using System;
using System.Windows.Forms;

namespace Example
{
    static class Program
    {
        // the settings file to edit is the first argument
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new SettingsForm(args.Length > 0 ? args[0] : "settings.xml"));
        }
    }
}
