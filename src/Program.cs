using System;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Start(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FENVIDEX\\NAQP");
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }

        // Points the program at its settings folder and loads the settings, before Form1 exists;
        // starts the periodic backup.
        public static void Start(string settingsFolder)
        {
            MainWorker.userPathSettings = settingsFolder;
            MainWorker.userPathShared = settingsFolder;
            Directory.CreateDirectory(settingsFolder);
            MainWorker.userPathFile = settingsFolder + "\\NAQP.mdb";
            Variables.LoadSettings();
            Backup.StartBackupTimer();
        }
    }
}
