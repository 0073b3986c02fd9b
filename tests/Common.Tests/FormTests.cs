/*
 * Tests for BaseForm and BasePanel: switching panels, going back through history, a hook refusing
 * a switch, the confirmation before the main window closes, and the window's position and size
 * being saved. Each UI test runs inside Ui.Run. It builds a BaseForm with RecordingPanel instances
 * and drives it through ChangeView, the panels' back button or events raised by reflection. It
 * then checks the order of hook calls that the panels recorded, along with the form's caption and
 * which panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Common.Dialog;
using Common.Forms;
using Common.Manager;
using Common.Panels;
using Xunit;

namespace Common.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Appends one entry to Calls for each hook, including its arguments, so a test can assert
        /// the exact order. Allow is returned from the three bool hooks so a test can make a panel
        /// refuse a switch.
        /// </summary>
        class RecordingPanel : BasePanel
        {
            public List<string> Calls = new List<string>();
            public bool Allow = true;

            public RecordingPanel(string name)
            {
                // The tests expect the form's caption to become this second value while the panel
                // is current.
                SetInfo(name, name + "画面");
            }
            public override void Initialize() { Calls.Add("Initialize"); }
            /// <summary>
            /// string.Join over an empty param array gives an empty string, so a call without
            /// arguments records "Shown " with a trailing space, which the later asserts match
            /// exactly.
            /// </summary>
            public override bool OnPanelShown(params object[] param) { Calls.Add("Shown " + string.Join(",", param)); return Allow; }
            public override bool OnPanelActive(bool isHistoryBacking, params object[] param) { Calls.Add("Active " + isHistoryBacking + " " + string.Join(",", param)); return Allow; }
            public override bool OnPanelDeactive(bool isHistoryBacking) { Calls.Add("Deactive " + isHistoryBacking); return Allow; }
            public override void OnFormActivate() { Calls.Add("FormActivate"); }
            public override void OnKeyDown(object sender, KeyEventArgs e) { Calls.Add("KeyDown " + e.KeyCode); }
            /// <summary>
            /// Clicks the real back button, so the panel's own back handling runs rather than a
            /// direct call on the form.
            /// </summary>
            public void Back() { BackBtn.PerformClick(); }
            public void Go(string viewname, params object[] param) { ChangeView(viewname, param); }
        }

        /// <summary>
        /// Raises a form event as Windows Forms does when the window is activated or a key is pressed.
        /// </summary>
        static void Raise(Form form, string method, EventArgs e)
        {
            // Looks up the protected Form method by its exact parameter type, which is the runtime
            // type of e. KeyEventArgs therefore selects OnKeyDown(KeyEventArgs).
            typeof(Form).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(form, new object[] { e });
        }

        /// <summary>
        /// Registers both panels by name; neither is current until ChangeView is called.
        /// </summary>
        static BaseForm NewForm(out RecordingPanel first, out RecordingPanel second)
        {
            BaseForm form = new BaseForm();
            first = new RecordingPanel("first");
            second = new RecordingPanel("second");
            form.AddPanel(first);
            form.AddPanel(second);
            return form;
        }

        [Fact]
        public void PanelsSwitchWithTheirHooksAndGoBackThroughHistory() => Ui.Run(() =>
        {
            // Evaluates Ui.Manager before the form is built and discards the result.
            Ui.Manager.ToString();
            BaseForm form = NewForm(out RecordingPanel first, out RecordingPanel second);
            // The closing test shows that CloseFlg ends true once a close is confirmed. Setting it
            // here lets the final Close finish without the yes/no dialog.
            form.CloseFlg = true;
            form.ChangeView("first", 1);
            form.Show();
            Raise(form, "OnActivated", EventArgs.Empty);
            Raise(form, "OnKeyDown", new KeyEventArgs(Keys.F5));
            // The first view gets Initialize, Shown and Active with isHistoryBacking false, each
            // with the argument 1. Form activation and key presses are then forwarded to the
            // current panel.
            Assert.Equal(new[] { "Initialize", "Shown 1", "Active False 1", "FormActivate", "KeyDown F5" }, first.Calls);
            Assert.Equal("first画面", form.Text);

            first.Go("second", 2);
            Assert.True(second.Visible);
            Assert.False(first.Visible);
            Assert.Equal("second画面", form.Text);
            // Index 5 is the first call after the five checked above, so leaving by ChangeView
            // deactivates without history backing.
            Assert.Equal("Deactive False", first.Calls[5]);
            Assert.Equal(new[] { "Initialize", "Shown 2", "Active False 2" }, second.Calls);

            second.Back();
            Assert.True(first.Visible);
            Assert.False(second.Visible);
            // Going back passes isHistoryBacking true and no arguments, hence "Active True " with
            // a trailing space.
            Assert.Equal(new[] { "Deactive False", "Active True " }, first.Calls.GetRange(5, 2));
            Assert.Equal("Deactive True", second.Calls[3]);

            // No history is left: the back button does nothing.
            first.Back();
            // Still 7 calls, so neither hook ran.
            Assert.Equal(7, first.Calls.Count);
            Assert.True(first.Visible);

            // A panel already shown gets no second OnPanelShown.
            form.ChangeView("second", 3);
            // Index 3 was the Deactive from going back; the panel now gets Active with the new
            // argument, and no Shown.
            Assert.Equal("Active False 3", second.Calls[4]);
            form.Close();
        });

        [Fact]
        public void AHookReturningFalseKeepsTheCurrentPanel() => Ui.Run(() =>
        {
            BaseForm form = NewForm(out RecordingPanel first, out RecordingPanel second);
            form.ChangeView("first");
            // The target's OnPanelShown returns false, so the switch must not happen.
            second.Allow = false;
            form.ChangeView("second");
            Assert.Equal("first画面", form.Text);
            Assert.False(second.Shown);

            first.Allow = false;
            second.Allow = true;
            form.ChangeView("second");
            Assert.Equal("first画面", form.Text);
            // The second attempt added nothing to the target. The current panel's refusal stops
            // the switch before any of the target's hooks run.
            Assert.Equal(new[] { "Initialize", "Shown " }, second.Calls.GetRange(0, 2));
            Assert.Equal(2, second.Calls.Count);
        });

        /// <summary>
        /// Posts a close once the window shows with no dialog over it.
        /// </summary>
        static bool CloseWhenShown(Form form)
        {
            // Returns false while the form is not visible yet or a YesNoDialog is still open.
            // BeginInvoke queues Close on the form's message loop, so it runs after this callback
            // returns rather than inside it.
            if (!form.Visible || Ui.Open<YesNoDialog>() != null)
            {
                return false;
            }
            form.BeginInvoke((Action)form.Close);
            return true;
        }

        [Fact]
        public void ClosingTheMainWindowAsksAndOnlyYesCloses() => Ui.Run(() =>
        {
            Ui.Manager.ToString();
            BaseForm form = new BaseForm();
            string question = null;
            bool openAfterNo = false;
            // One close is refused with CancelBtn, the form is checked to be still visible, and a
            // second close is accepted with OKBtn. The dialog's message label is captured on the
            // way.
            Ui.ShowDialog(form,
                () => CloseWhenShown(form),
                () => { question = Ui.Open<YesNoDialog>()?.Controls["MessageLbl"].Text; return Ui.Click<YesNoDialog>("CancelBtn"); },
                () => { openAfterNo = form.Visible; return CloseWhenShown(form); },
                () => Ui.Click<YesNoDialog>("OKBtn"));
            Assert.Equal("アプリケーションを終了しますか？", question);
            Assert.True(openAfterNo);
            // Confirming with OKBtn leaves CloseFlg set.
            Assert.True(form.CloseFlg);
        });

        [Fact]
        public void TheWindowReopensWhereItWasClosed() => Ui.Run(() =>
        {
            BaseForm form = new BaseForm();
            Ui.ShowDialog(form,
                () => { form.Location = new Point(40, 30); form.Size = new Size(800, 600); return form.Visible; },
                () => { form.CloseFlg = true; form.Close(); return true; });
            // Disposing the shared manager has to persist the window's bounds, because a fresh
            // manager from Ui.NewManager must read them back.
            Ui.Manager.Dispose();

            using (DataManager next = Ui.NewManager())
            {
                next.LoadMainFormData();
                Assert.Equal(new Point(40, 30), next.MainForm.Location);
                Assert.Equal(new Size(800, 600), next.MainForm.Size);
                // The restored window is expected in the normal state, not minimized or maximized.
                Assert.Equal(FormWindowState.Normal, next.MainForm.WindowState);
            }
        });
    }
}
