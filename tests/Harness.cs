/*
 * Provides one long-lived STA thread on which every test body runs, plus a fixture for each start
 * of the program. Each start resets every Saved field to the value it held at the first load,
 * starts the program on a folder and shows the main form. Ui blocks the calling thread and
 * rethrows any failure with its original stack. Reflection helpers reach the form's private
 * controls and handlers by name. Pump, WaitIdle and Answer keep the message loop turning while
 * waiting for timers, the worker or a modal dialog. Test parallelization is off because all of
 * this shares static state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalleDor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalleDor.Tests
{
    // Starts Form1 as Program does, on one UI thread for the whole run, with a fresh settings
    // folder and the settings' defaults.
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// Work items for the UI thread, consumed in order, so tests run strictly one after
        /// another.
        /// </summary>
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        /// <summary>
        /// Snapshot of the Saved fields from the first start. It is written back before every later
        /// start so that one test's settings don't leak into the next.
        /// </summary>
        private static readonly Dictionary<FieldInfo, object> defaults = new Dictionary<FieldInfo, object>();
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public Form1 Form;
        public string Folder;

        static Harness()
        {
            // Background, so the endless consuming loop doesn't keep the test process alive; STA,
            // because WinForms controls and dialogs require it.
            Thread ui = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) { a(); } }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        // Runs a test's body on the UI thread.
        public static void Ui(Action body)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    // The exception is captured rather than left to escape, since an escape would
                    // end the loop and hang every later test. done is set in finally, so the
                    // caller is always released.
                    try { body(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); }
                });
                done.Wait();
            }
            // Rethrows on the test thread with the UI thread's stack trace kept.
            if (error != null) { error.Throw(); }
        }

        public static string NewFolder()
        {
            // The "N" GUID format gives 32 hex digits, a new folder name on every call.
            string folder = Path.Combine(Path.GetTempPath(), "naqp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // Starts the program on a folder; a fresh one unless given.
        public Harness(string folder = null, Action beforeLoad = null)
        {
            // Reading the settings starts their classes, some of which make windows: so on the UI
            // thread, at the first start.
            if (defaults.Count == 0)
            {
                // Only public static fields that carry SavedAttribute directly (inherit false) are
                // snapshotted.
                foreach (FieldInfo f in typeof(Form1).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                    .Where(f => f.IsDefined(typeof(SavedAttribute), false)))
                {
                    defaults[f] = f.GetValue(null);
                }
            }
            // Restores the snapshot before Program.Start, so every start begins from the same
            // settings.
            foreach (var d in defaults) { d.Key.SetValue(null, d.Value); }
            Variables.LoadingForm1 = true;
            Folder = folder ?? NewFolder();
            Program.Start(Folder);
            // beforeLoad runs after the reset and Start but before Form1 is built, so a test's
            // overrides win and are in place for the constructor.
            if (beforeLoad != null) { beforeLoad(); }
            Form = new Form1();
            Form.Show();
            // Lets load-time handlers and timers run before the test reads the form.
            Pump(300);
        }

        public T Get<T>(string name)
        {
            // Searches only Form1's own fields. An unknown name gives null and GetValue then
            // throws; a field of another type fails the cast.
            return (T)typeof(Form1).GetField(name, Any).GetValue(Form);
        }

        public object Call(string method, params object[] args)
        {
            // Exceptions thrown inside the invoked handler arrive wrapped in
            // TargetInvocationException.
            return typeof(Form1).GetMethod(method, Any).Invoke(Form, args);
        }

        public void Set(string box, string text)
        {
            Get<TextBox>("txtEntry" + box).Text = text;
        }

        // Logs a contact as Enter in the call box does, and waits for the save.
        public void Log(string call, string name = "", string spc = "")
        {
            Set("Call", call);
            Set("NameR", name);
            Set("SpcNum", spc);
            Form.LogTheContact();
            WaitIdle();
        }

        public void WaitIdle()
        {
            System.ComponentModel.BackgroundWorker worker = Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1");
            DateTime end = DateTime.Now.AddSeconds(20);
            // Waits while either the worker or the database flag is busy, and gives up silently
            // after 20 seconds. The final 50 ms pump lets completion handlers posted to the UI
            // run.
            while ((worker.IsBusy || Form.accessingDatabase) && DateTime.Now < end) { Pump(20); }
            Pump(50);
        }

        // Answers the next dialog from inside its modal loop.
        public static void Answer(DialogResult result)
        {
            // Must be called before the code that opens the dialog. The timer then ticks inside
            // the dialog's modal loop after 400 ms and sets the result on the newest open form,
            // which closes a modal form.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 400, Enabled = true };
            // The timer is disposed first so that it fires only once.
            t.Tick += (s, e) => { t.Dispose(); Application.OpenForms.Cast<Form>().Last().DialogResult = result; };
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // DoEvents runs at least once even for zero milliseconds; the 5 ms sleep stops the
            // loop spinning a core.
            do { Application.DoEvents(); Thread.Sleep(5); } while (DateTime.Now < end);
        }

        public List<string[]> Rows(string list = "listView1")
        {
            // One string array per row in display order, with index 0 being the item text and then
            // each subitem.
            return Get<ListView>(list).Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
        }

        public void Dispose()
        {
            // Skips the close when a test already disposed this form. The pump lets close handlers
            // finish before the next start.
            if (!Form.IsDisposed) { Form.Close(); }
            Pump(50);
        }
    }
}
