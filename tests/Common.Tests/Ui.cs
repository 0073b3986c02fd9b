using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Common.Manager;
using Xunit;

// Windows Forms under Mono and the shared DataManager want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    /// <summary>
    /// What the tests share: the program's DataManager, one thread for every window (Windows Forms
    /// under Mono wants one), and a way to answer modal windows.
    /// </summary>
    static class Ui
    {
        static readonly Control s_thread = StartThread();

        static Control StartThread()
        {
            // The thread touches only locals: a static field would wait for this type's initializer.
            Control control = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        /// <summary>
        /// Runs a test's body on the window thread and rethrows what it threw.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            s_thread.Invoke((Action)(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// The shared DataManager: the first one made in the process stays the shared instance.
        /// </summary>
        public static DataManager Manager
        {
            get { return DataManager.GetInstance() ?? new DataManager(); }
        }

        /// <summary>
        /// A DataManager with a main form, as Dispose needs one to save the window placement.
        /// </summary>
        public static DataManager NewManager()
        {
            DataManager manager = new DataManager();
            manager.MainForm = new Form();
            return manager;
        }

        /// <summary>
        /// Shows a modal window and tries one step a tick, each until it returns true. A step that
        /// opens another modal window must post its click with BeginInvoke, since the timer does
        /// not tick inside its own handler. A step, or the window's closing after the last step,
        /// that does not come within ten seconds fails the test instead of hanging it.
        /// </summary>
        public static DialogResult ShowDialog(Form form, params Func<bool>[] steps)
        {
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                int next = 0, tries = 0;
                timer.Tick += (sender, e) =>
                {
                    if (next < steps.Length && steps[next]())
                    {
                        next++;
                        tries = 0;
                    }
                    else if (++tries == 100)
                    {
                        timer.Stop();
                        throw new TimeoutException("Step " + next + " did not come true.");
                    }
                };
                timer.Start();
                return form.ShowDialog();
            }
        }

        public static bool Click(Control root, string name)
        {
            Button button = (Button)root.Controls.Find(name, true)[0];
            button.BeginInvoke((Action)button.PerformClick);
            return true;
        }

        /// <summary>
        /// Clicks a button of the newest open window of type T, once one is showing.
        /// </summary>
        public static bool Click<T>(string name) where T : Form
        {
            T form = Open<T>();
            return form != null && form.Visible && Click(form, name);
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault();
        }

        public static string Log
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
        }
    }
}
