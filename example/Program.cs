using System;
using System.Windows.Forms;

namespace Example
{
    static class Program
    {
        // the settings file to edit is the first argument; --design FILE opens the designer's part instead
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 1 && args[0] == "--design")
                Application.Run(new DesignForm(args[1]));
            else
                Application.Run(new SettingsForm(args.Length > 0 ? args[0] : "settings.xml"));
        }
    }
}
