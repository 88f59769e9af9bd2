/*
 * Shared helpers for the window and its files. Form helpers move text and timer changes onto the
 * window's thread through Invoke when they are called from another thread. Entry boxes are found
 * by their txtEntry name prefix, and comma lines are split with quoted fields kept whole. The
 * preference store keeps pairs in memory: LoadSettingsFile lays a file's pairs over those already
 * held, and SaveSettingsFile writes every pair as a Setting element. The modal prompt returns the
 * dialog result and hands its text back through the ref argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZalleDor
{
    public static class FormFunctions
    {
        // Sets (append 0) or appends (append 1) a control's text; safe from the worker thread.
        public static void SetTextToControl(Form form, Control control, string text, int append, bool refresh)
        {
            // Off the window's thread, the method calls itself again through Invoke, which waits
            // until the window thread has run it. That second pass takes the direct path. Any
            // append value other than 1 replaces the text.
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(() => SetTextToControl(form, control, text, append, refresh)));
                return;
            }
            control.Text = append == 1 ? control.Text + text : text;
            if (refresh) { control.Refresh(); }
        }

        public static void SetTimerEnableSafe(Form form, Timer timer, bool enabled)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(() => timer.Enabled = enabled));
                return;
            }
            timer.Enabled = enabled;
        }

        public static void TabToNextField(object sender, EventArgs e)
        {
            Control c = (Control)sender;
            // Moves forward through tab stops and wraps, so leaving the last tab stop selects the
            // first one.
            c.FindForm().SelectNextControl(c, true, true, false, true);
        }

        public static void ClearAllEntryTextBoxes(Form form)
        {
            // Only the form's own Controls collection is walked, without descending into
            // containers. Visibility is not checked, so the hidden txtEntry boxes are cleared too.
            foreach (Control c in form.Controls)
            {
                if (c is TextBox && c.Name.StartsWith("txtEntry")) { c.Text = ""; }
            }
        }
    }

    public static partial class StringFunctions
    {
        public static void CapitalForce(KeyPressEventArgs e)
        {
            e.KeyChar = char.ToUpper(e.KeyChar);
        }

        public static int AsciiValueSingleCharacterString(string s)
        {
            // An empty string gives 0.
            return s.Length > 0 ? (int)s[0] : 0;
        }

        // Splits one line at commas; a field in double quotes may hold commas.
        public static List<string> ParseCommaDelimitedData(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            // For a,"b,c", d the fields are "a", "b,c" and "d". The quote marks themselves are
            // dropped, and the comma between them is kept because quoted is true there.
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; }
                else if (ch == ',' && !quoted) { fields.Add(field.ToString().Trim()); field.Clear(); }
                else { field.Append(ch); }
            }
            // The last field is always added, so an empty line gives one empty field and "a,"
            // gives "a" and "".
            fields.Add(field.ToString().Trim());
            return fields;
        }
    }

    public static class ListviewManager
    {
        public static void SetHeaders(ListView lv, string[] headers, bool clear)
        {
            if (clear) { lv.Columns.Clear(); }
            foreach (string h in headers) { lv.Columns.Add(h); }
        }

        public static void SetHeaderWidths(ListView lv, int[] widths)
        {
            // Widths beyond the column count, or columns beyond the widths given, are left alone.
            for (int i = 0; i < widths.Length && i < lv.Columns.Count; i++)
            {
                lv.Columns[i].Width = widths[i];
            }
        }
    }

    public static class ApplicationPath
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }
    }

    public static class FileFunctions
    {
        public static IEnumerable<string> ReadAsciiFile(string path, bool skipEmptyLines)
        {
            // A line of spaces counts as empty when skipEmptyLines is set. ASCII decoding turns
            // bytes above 127 into '?'.
            return File.ReadAllLines(path, Encoding.ASCII).Where(l => !skipEmptyLines || l.Trim().Length > 0);
        }
    }
}

namespace FENVIDEXLibrary
{
    // Key/value preferences in an XML file. Keys are kept as attribute values, since they may be
    // column captions such as "# R".
    public class UserPreferencesGeneric
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void UpdateUserPreferences(string key, string value)
        {
            // A key already held gets the new value.
            values[key] = value;
        }

        public string GetUserPerferences(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void LoadSettingsFile(string path)
        {
            foreach (XElement e in XDocument.Load(path).Root.Elements("Setting"))
            {
                // A key repeated in the file keeps its last value, and it replaces any value set
                // before loading.
                values[(string)e.Attribute("Key")] = (string)e.Attribute("Value");
            }
        }

        public void SaveSettingsFile(string path)
        {
            new XDocument(new XElement("Settings",
                values.Select(kv => new XElement("Setting", new XAttribute("Key", kv.Key), new XAttribute("Value", kv.Value))))).Save(path);
        }
    }

    public static class InputBox
    {
        public static DialogResult Display(string title, string prompt, ref string value)
        {
            Form f = new Form { Text = title, Width = 420, Height = 170, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen };
            Label l = new Label { Text = prompt, Left = 10, Top = 10, Width = 390, Height = 40 };
            TextBox t = new TextBox { Text = value, Left = 10, Top = 55, Width = 390 };
            Button ok = new Button { Text = "OK", Left = 240, Top = 90, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Left = 325, Top = 90, DialogResult = DialogResult.Cancel };
            f.Controls.AddRange(new Control[] { l, t, ok, cancel });
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            // The form is modal. Enter acts as OK and Escape as Cancel through AcceptButton and
            // CancelButton.
            DialogResult result = f.ShowDialog();
            // Cancel hands back an empty entry, which the callers read as "keep the old value".
            value = result == DialogResult.OK ? t.Text.Trim() : "";
            return result;
        }
    }
}
