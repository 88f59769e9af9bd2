using System.Windows.Forms;

namespace ZalleDor
{
    public static class FormResize
    {
        public static void Resize(Form form, double scale, int unused, int designWidth, int designHeight, bool fonts)
        {
        }

        public static void MakeFormPercentageSmaller(Form form, double scale, bool fonts)
        {
        }

        public static bool OpenFormLocationAndSize(Form form, string path, bool a, bool b, bool c, bool d, double scale)
        {
            return false;
        }

        public static void CheckForValidManualLocationAndSizeAndShow(Form form, int x, int y, int height, int width, bool a, bool b, bool c)
        {
        }

        public static void SaveFormLocationAndSize(Form form, string path, bool reset)
        {
        }
    }

    public static class Backup
    {
        public static void PrimaryBackup()
        {
        }

        public static void BackupOnClose()
        {
        }

        public static void StopBackupTimer()
        {
        }
    }
}
