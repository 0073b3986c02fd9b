/*
 * Builds a window with two panels and runs it. One BaseForm holds a list of three rows and a
 * detail panel, and the list is shown first. The list's button switches to the detail panel and
 * passes the selected row index as the panel parameter. The DataManager scope encloses
 * Application.Run, so it is disposed only after the message loop has ended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Dialog;
using Common.Forms;
using Common.Manager;
using Common.Panels;
using Common.UserControls;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The DataManager saves the window placement and system data when the block ends.
            using (new DataManager())
            {
                // AddPanel registers panels by PanelName. ChangeView("list") and the button's
                // ChangeView("detail") look up those keys, so they must match the names given
                // through SetInfo.
                BaseForm form = new BaseForm();
                ListViewPanel list = new ListViewPanel();
                list.SetInfo("list", "一覧");
                DetailPanel detail = new DetailPanel();
                detail.SetInfo("detail", "詳細");
                form.AddPanel(list);
                form.AddPanel(detail);
                // Showing the list before Run leaves the history empty. A back request from the
                // list then returns from ChangeView at once without switching.
                form.ChangeView("list");
                Application.Run(form);
            }
        }
    }

    /// <summary>
    /// A list of three rows and a button that opens the detail panel with the selected index.
    /// </summary>
    class ListViewPanel : BasePanel
    {
        public ListViewPanel()
        {
            ListPanel list = new ListPanel { Location = new Point(13, 13), Size = new Size(320, 160) };
            for (int i = 0; i < 3; i++)
            {
                ListPanelItem item = new ListPanelItem();
                item.Controls.Add(new Label { Text = "項目 " + (i + 1), Location = new Point(8, 12), AutoSize = true });
                list.Items.Add(item);
            }
            Button next = new Button { Text = "詳細へ", Location = new Point(13, 180), Size = new Size(142, 45) };
            // SelectedIndex is read when the button is clicked, not when the handler is attached.
            // With no row chosen the tests show it as -1.
            next.Click += (sender, e) => ChangeView("detail", list.SelectedIndex);
            Controls.Add(list);
            Controls.Add(next);
            BackButtonVisible = false;
        }
    }

    /// <summary>
    /// Shows the index it was opened with, a formula number box and a date range picker.
    /// </summary>
    class DetailPanel : BasePanel
    {
        private Label m_param = new Label { Location = new Point(13, 13), AutoSize = true };
        private Label m_range = new Label { Location = new Point(170, 125), AutoSize = true };

        public DetailPanel()
        {
            FormulaNumericControl number = new FormulaNumericControl { Location = new Point(13, 60) };
            Button range = new Button { Text = "期間…", Location = new Point(13, 110), Size = new Size(142, 45) };
            range.Click += (sender, e) =>
            {
                using (SelectRangeDateDialog dialog = new SelectRangeDateDialog())
                {
                    dialog.Target = DateTime.Today;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // A range from the first to the last day of a month shows as two
                        // yyyy/MM/dd dates joined by the separator. The end's time of day is not
                        // shown.
                        m_range.Text = string.Format("{0:yyyy/MM/dd} ～ {1:yyyy/MM/dd}", dialog.StartDate, dialog.EndDate);
                    }
                }
            };
            Controls.AddRange(new Control[] { m_param, number, range, m_range });
        }

        public override bool OnPanelActive(bool isHistoryBacking, params object[] param)
        {
            if (!isHistoryBacking)
            {
                // param[0] is the index sent by the list's button. On a back navigation BaseForm
                // passes an empty array, so this guard keeps the index from being read there.
                m_param.Text = "選択された行: " + param[0];
            }
            return true;
        }
    }
}
