using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENVIDEXLibrary;

namespace ZalleDor
{
    public static class FormResize
    {
        // Fits a form designed at designWidth x designHeight to the working area less a margin, times scale.
        public static void Resize(Form form, double scale, int margin, int designWidth, int designHeight, bool fonts)
        {
            Rectangle area = Screen.FromControl(form).WorkingArea;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(area.X + margin, area.Y + margin, (int)((area.Width - 2 * margin) * scale), (int)((area.Height - 2 * margin) * scale));
            // The list's column widths stand for a form 1920 wide (see SaveColumnWidth).
            ScaleControls(form, (double)form.ClientSize.Width / designWidth, (double)form.ClientSize.Height / designHeight, fonts, form.Width / 1920.0);
        }

        public static void MakeFormPercentageSmaller(Form form, double scale, bool fonts)
        {
            form.Size = new Size((int)(form.Width * scale), (int)(form.Height * scale));
            ScaleControls(form, scale, scale, fonts, scale);
        }

        private static void ScaleControls(Form form, double x, double y, bool fonts, double columns)
        {
            foreach (Control c in form.Controls)
            {
                // The menu docks itself.
                if (c.Dock != DockStyle.None) { continue; }
                c.SetBounds((int)Math.Round(c.Left * x), (int)Math.Round(c.Top * y), (int)Math.Round(c.Width * x), (int)Math.Round(c.Height * y));
                if (fonts) { c.Font = new Font(c.Font.FontFamily, (float)(c.Font.Size * Math.Min(x, y)), c.Font.Style); }
            }
            ScaleColumns(form.Controls, columns);
        }

        private static void ScaleColumns(System.Collections.IEnumerable lists, double factor)
        {
            foreach (ListView l in lists.OfType<ListView>())
            {
                foreach (ColumnHeader h in l.Columns) { h.Width = (int)Math.Round(h.Width * factor); }
            }
        }

        // Puts the form back as it was saved; false when nothing valid was saved at this scale.
        public static bool OpenFormLocationAndSize(Form form, string path, bool sizeOnly, bool keepOnScreen, bool maximize, bool show, double scale)
        {
            if (!ApplicationPath.FileExists(path)) { return false; }
            UserPreferencesGeneric up = new UserPreferencesGeneric();
            up.LoadSettingsFile(path);
            if (up.GetUserPerferences("Scale", "") != scale.ToString()) { return false; }
            Rectangle r = (Rectangle)new RectangleConverter().ConvertFromInvariantString(up.GetUserPerferences("Bounds", "0, 0, 0, 0"));
            if (sizeOnly) { r.Location = form.Location; }
            return CheckForValidManualLocationAndSizeAndShow(form, r.X, r.Y, r.Height, r.Width, maximize, keepOnScreen, show);
        }

        // Places the form when valid: over 100 pixels each way and, with keepOnScreen, on a screen.
        public static bool CheckForValidManualLocationAndSizeAndShow(Form form, int x, int y, int height, int width, bool maximize, bool keepOnScreen, bool show)
        {
            Rectangle r = new Rectangle(x, y, width, height);
            bool valid = width > 100 && height > 100 && (!keepOnScreen || Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(r)));
            if (valid)
            {
                // The main list's columns keep their share of the form's width (see SaveColumnWidth).
                ScaleColumns(form.Controls.Find("listView1", false), (double)width / form.Width);
                form.Bounds = r;
            }
            if (maximize) { form.WindowState = FormWindowState.Maximized; }
            if (show) { form.Visible = true; }
            return valid;
        }

        public static void SaveFormLocationAndSize(Form form, string path, bool reset)
        {
            // A reset forgets the place: the next start lays the form out anew.
            File.Delete(path);
            if (reset) { return; }
            UserPreferencesGeneric up = new UserPreferencesGeneric();
            up.UpdateUserPreferences("Bounds", new RectangleConverter().ConvertToInvariantString(form.Bounds));
            up.UpdateUserPreferences("Scale", Variables.userFormSize.ToString());
            up.SaveSettingsFile(path);
        }
    }

    public static class Backup
    {
        private static Timer timer;

        // Before the log is rebuilt or emptied.
        public static void PrimaryBackup()
        {
            Copy(DateTime.Now.ToString("yyyy-MM-dd HHmmss"));
        }

        // The day's copy, which the periodic backup renews too.
        public static void BackupOnClose()
        {
            Copy(DateTime.Now.ToString("yyyy-MM-dd"));
        }

        public static void StartBackupTimer()
        {
            StopBackupTimer();
            timer = new Timer { Interval = 10 * 60 * 1000, Enabled = true };
            timer.Tick += (s, e) => BackupOnClose();
        }

        public static void StopBackupTimer()
        {
            if (timer != null) { timer.Dispose(); }
            timer = null;
        }

        private static void Copy(string date)
        {
            string log = MainWorker.userPathFile;
            if (!ApplicationPath.FileExists(log)) { return; }
            // The path is written with "\\" (see Program.Start), where Path does not split on Unix.
            int cut = log.LastIndexOfAny(new[] { '\\', '/' });
            string name = log.Substring(cut + 1), folder = log.Remove(cut) + "\\Backup\\";
            Directory.CreateDirectory(folder);
            lock (AccessDatabaseManager.DbLock)
            {
                // Closed, so the file holds every contact saved so far.
                AccessDatabaseManager.CloseMDBConnection();
                File.Copy(log, folder + Path.GetFileNameWithoutExtension(name) + " " + date + Path.GetExtension(name), true);
            }
        }
    }
}
