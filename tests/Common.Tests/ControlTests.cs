/*
 * Exercises the shared controls through their public members. It covers the date range dialog's
 * three range buttons, the formula box and its calculation dialog, ListPanel selection,
 * reordering, removal and scrolling, and a settings page's load hook. Dialog tests build lists of
 * small actions, each returning false until the state it waits for exists, and pass them with the
 * form to Ui.ShowDialog. List tests click rows directly through a Row subclass that raises Click.
 * Every test body is passed to Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common.Dialog;
using Common.UserControls;
using Xunit;

namespace Common.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Picks a range around the target with the given button, clicks OK and checks the range
        /// from the start day to the end of the day before dayAfterEnd.
        /// </summary>
        static void AssertPicked(DateTime target, string choice, DateTime start, DateTime dayAfterEnd)
        {
            using (SelectRangeDateDialog dialog = new SelectRangeDateDialog())
            {
                dialog.Target = target;
                bool buttonsBelow = false;
                DialogResult result = Ui.ShowDialog(dialog,
                    () =>
                    {
                        Control year = dialog.Controls["YearRBtn"];
                        buttonsBelow = dialog.Controls["OKBtn"].Top > year.Bottom && dialog.Controls["CancelBtn"].Top > year.Bottom;
                        ((RadioButton)dialog.Controls[choice]).PerformClick();
                        // This action reports false while the dialog is not yet visible.
                        return dialog.Visible;
                    },
                    () => Ui.Click(dialog, "OKBtn"));
                Assert.Equal(DialogResult.OK, result);
                Assert.True(buttonsBelow);
                Assert.Equal(start, dialog.StartDate);
                Assert.Equal(dayAfterEnd.AddMilliseconds(-1), dialog.EndDate);
                Assert.Equal(dialog.StartDate, dialog.TargetRange.StartDate);
                Assert.Equal(dialog.EndDate, dialog.TargetRange.EndDate);
            }
        }

        [Fact]
        public void TheRangeDialogGivesTheDayTheMonthOrTheFiscalYear() => Ui.Run(() =>
        {
            // A mid-February target gives that day, then the whole of February up to the first of
            // March, then a fiscal year starting in April of the previous year. A target of the
            // first of April starts a new fiscal year, so its year range runs to the next April.
            AssertPicked(new DateTime(2026, 2, 14), "DayRBtn", new DateTime(2026, 2, 14), new DateTime(2026, 2, 15));
            AssertPicked(new DateTime(2026, 2, 14), "MonthRBtn", new DateTime(2026, 2, 1), new DateTime(2026, 3, 1));
            AssertPicked(new DateTime(2026, 2, 14), "YearRBtn", new DateTime(2025, 4, 1), new DateTime(2026, 4, 1));
            AssertPicked(new DateTime(2026, 4, 1), "YearRBtn", new DateTime(2026, 4, 1), new DateTime(2027, 4, 1));
        });

        /// <summary>
        /// Clicks fx, types each formula into the dialog and clicks the button named with it,
        /// answering a message box when one shows. Returns whether a message box showed each time.
        /// </summary>
        static List<bool> Calculate(FormulaNumericControl number, params string[] steps)
        {
            Form host = new Form();
            host.Controls.Add(number);
            List<bool> messages = new List<bool>();
            // The first action clicks the formula button only once the host is visible. The dialog
            // it opens is looked up in the next action.
            List<Func<bool>> actions = new List<Func<bool>> { () => host.Visible && Ui.Click(number, "FormulaBtn") };
            for (int i = 0; i < steps.Length; i += 2)
            {
                // steps holds pairs of formula and button name. An odd length makes the last pair
                // read past the end of the array.
                string formula = steps[i], button = steps[i + 1];
                actions.Add(() =>
                {
                    CalculateDialog dialog = Ui.Open<CalculateDialog>();
                    // Reports false while no visible CalculateDialog is found, so the formula is
                    // typed only into an open dialog.
                    if (dialog == null || !dialog.Visible)
                    {
                        return false;
                    }
                    dialog.Controls["FormulaTxt"].Text = formula;
                    return Ui.Click(dialog, button);
                });
                actions.Add(() =>
                {
                    // The dialog has closed, or a message box is over it.
                    Form top = Application.OpenForms.Cast<Form>().Last();
                    if (top is CalculateDialog)
                    {
                        return false;
                    }
                    // When the last open form is the host, the dialog has closed. Any other form
                    // is the message box for a bad formula, which is closed so the dialog can take
                    // the next formula. messages gains one entry per formula.
                    messages.Add(top != host);
                    if (top != host)
                    {
                        top.Close();
                    }
                    return true;
                });
            }
            // The host is closed only after every formula step has finished.
            actions.Add(() => { host.Close(); return true; });
            Ui.ShowDialog(host, actions.ToArray());
            return messages;
        }

        [Fact]
        public void AFormulaGivesTheValueOnOkAndCancelLeavesIt() => Ui.Run(() =>
        {
            FormulaNumericControl number = new FormulaNumericControl();
            int changed = 0;
            number.ValueChanged += (sender, e) => changed++;
            Calculate(number, "(1+2)*4", "OKBtn");
            // (1+2)*4 gives 12 and raises ValueChanged once. Cancel must change neither Value nor
            // the count.
            Assert.Equal(12, number.Value);
            Assert.Equal(1, changed);
            Calculate(number, "5", "CancelBtn");
            Assert.Equal(12, number.Value);
            Assert.Equal(1, changed);
            // A result above Maximum (100) is clamped to it.
            Calculate(number, "50*4", "OKBtn");
            Assert.Equal(100, number.Value);
        });

        [Fact]
        public void AnEmptyOrBadFormulaShowsAMessageAndKeepsTheDialog() => Ui.Run(() =>
        {
            FormulaNumericControl number = new FormulaNumericControl();
            // The empty text and "1+*2" both fail to evaluate, each showing a message while the
            // dialog stays open. "(0.5+2.5)/4" is 3/4 = 0.75 and closes it, so the last entry is
            // false.
            List<bool> messages = Calculate(number, "", "OKBtn", "1+*2", "OKBtn", "(0.5+2.5)/4", "OKBtn");
            Assert.Equal(new[] { true, true, false }, messages);
            Assert.Equal(0.75m, number.Value);
        });

        class Row : ListPanelItem
        {
            public Row(string text)
            {
                Controls.Add(new Label { Text = text });
            }
            /// <summary>
            /// Raises the row's Click as a user click would, so selection can be driven without a
            /// visible window.
            /// </summary>
            public void ClickRow() { OnClick(EventArgs.Empty); }
        }

        /// <summary>
        /// Builds a list of numbered rows in the given selection mode and appends every index
        /// reported by SelectedIndexChanged to changes.
        /// </summary>
        static ListPanel NewList(ItemSelectType type, int count, out Row[] rows, List<int> changes)
        {
            ListPanel list = new ListPanel { SelectType = type };
            rows = new Row[count];
            for (int i = 0; i < count; i++)
            {
                rows[i] = new Row("行" + i);
                list.Items.Add(rows[i]);
            }
            list.SelectedIndexChanged += (sender, index) => changes.Add(index);
            return list;
        }

        [Fact]
        public void AListStacksSelectsAndRemovesRows() => Ui.Run(() =>
        {
            List<int> changes = new List<int>();
            ListPanel list = NewList(ItemSelectType.Single, 3, out Row[] rows, changes);
            // Rows are stacked from the top in the order they were added.
            Assert.True(rows[0].Top < rows[1].Top && rows[1].Top < rows[2].Top);

            rows[1].ClickRow();
            Assert.Equal(1, list.SelectedIndex);
            // Clicking row 1 selects it with its selected colour. Clicking row 2 in Single mode
            // moves the selection and restores row 1's normal colour. changes logs 1, then 2.
            Assert.Equal(rows[1].SelectedBackColor, rows[1].BackColor);
            rows[2].ClickRow();
            Assert.Equal(new List<int> { 2 }, list.SelectedIndices);
            Assert.Equal(rows[2].NonSelectedBackColor, rows[1].BackColor);
            Assert.Equal(new[] { 1, 2 }, changes);

            list.SelectType = ItemSelectType.Multi;
            rows[0].ClickRow();
            rows[0].ClickRow();
            // In Multi mode the second click on row 0 deselects it again, leaving only row 2. Both
            // clicks report index 0, so the log becomes 1, 2, 0, 0.
            Assert.Equal(new List<int> { 2 }, list.SelectedIndices);
            Assert.Equal(new[] { 1, 2, 0, 0 }, changes);

            // Removing an item, by reference or by index, also removes its control, and Clear
            // empties both.
            list.Items.Remove(rows[1]);
            Assert.Equal(2, list.Items.Count);
            Assert.Equal(2, list.Controls.Count);
            list.Items.Remove(0);
            // After rows 1 and 0 are removed, row 2 is the only control left.
            Assert.Same(rows[2], list.Controls[0]);
            Assert.Single(list.Controls);
            list.Items.Clear();
            Assert.Empty(list.Controls);
        });

        [Fact]
        public void SelectionRulesFollowTheSelectType() => Ui.Run(() =>
        {
            List<int> changes = new List<int>();
            ListPanel list = NewList(ItemSelectType.Single, 3, out Row[] rows, changes);
            rows[1].ClickRow();
            rows[1].ClickRow();
            Assert.True(rows[1].Selected);
            // Clicking the already selected row in Single mode keeps it selected and raises no
            // second event.
            Assert.Equal(new[] { 1 }, changes);

            list.SelectType = ItemSelectType.Multi;
            rows[0].ClickRow();
            // Switching to Multi keeps row 1 selected. Clicking row 0 adds it, and the indices
            // come back in ascending order.
            Assert.Equal(new List<int> { 0, 1 }, list.SelectedIndices);
            list.SelectedIndex = -1;
            Assert.Equal(-1, list.SelectedIndex);
            // Setting SelectedIndex to -1 clears every selection and reports -1.
            Assert.Equal(new[] { 1, 0, -1 }, changes);

            list.SelectType = ItemSelectType.None;
            rows[2].ClickRow();
            // In None mode a click selects nothing.
            Assert.Equal(-1, list.SelectedIndex);
        });

        [Fact]
        public void RowsMoveUpAndDownWithinTheListAndKeepTheirControls() => Ui.Run(() =>
        {
            ListPanel list = NewList(ItemSelectType.Single, 4, out Row[] rows, new List<int>());
            // Up(3, 10) moves row 3 as far as the top, giving 3, 0, 1, 2, because the count stops
            // at the first position. Down(1, 10) then moves row 0 to the end, giving 3, 1, 2, 0.
            list.Items.Up(3, 10);
            list.Items.Down(1, 10);
            Assert.Equal(new[] { rows[3], rows[1], rows[2], rows[0] }, list.Items);
            Assert.True(rows[3].Top < rows[1].Top && rows[2].Top < rows[0].Top);
            // An index past the end and a count of zero leave the order unchanged.
            list.Items.Up(5, 1);
            list.Items.Down(0, 0);
            Assert.Equal(new[] { rows[3], rows[1], rows[2], rows[0] }, list.Items);
            list.Items.Remove(1);
            // Controls hold the rows in the reverse of item order, and that still holds after a
            // removal.
            Assert.Equal(new[] { rows[3], rows[2], rows[0] }, list.Controls.Cast<Control>().Reverse());
        });

        [Fact]
        public void TheSelectedRowScrollsIntoView() => Ui.Run(() =>
        {
            List<int> changes = new List<int>();
            ListPanel list = NewList(ItemSelectType.Single, 8, out Row[] rows, changes);
            Form host = new Form();
            host.Controls.Add(list);
            host.Show();
            // Selecting the last of eight rows in a shown host scrolls the list.
            // AutoScrollPosition.Y turns negative and row 7's bottom lies within the client area.
            list.SelectedIndex = 7;
            Assert.True(list.AutoScrollPosition.Y < 0);
            Assert.True(rows[7].Bottom <= list.ClientSize.Height);
            host.Close();
        });

        class Page : SettingPageBaseControl
        {
            public int Loaded;
            protected override void SetValues() { Loaded++; }
        }

        [Fact]
        public void ASettingsPageSetsItsValuesWhenItLoads() => Ui.Run(() =>
        {
            Page page = new Page();
            Form host = new Form();
            host.Controls.Add(page);
            // SetValues does not run at construction. It runs once when the shown host loads the
            // page.
            Assert.Equal(0, page.Loaded);
            host.Show();
            Assert.Equal(1, page.Loaded);
            host.Close();
        });
    }
}
