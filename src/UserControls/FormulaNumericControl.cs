/*
 * Pairs a right-docked NumericUpDown with a left-docked "fx" button, so a number can be typed or
 * worked out in a calculator dialog. The public properties and the ValueChanged event pass
 * straight through to the inner NumCtl. Clicking the button opens CalculateDialog, and on OK its
 * result is written back through Value.
 */
using Common.Dialog;
using System;
using System.Windows.Forms;

namespace Common.UserControls
{
    public partial class FormulaNumericControl : UserControl
    {
        /// <summary>
        /// 編集可能な値の最小値
        /// </summary>
        public decimal Minimum
        {
            get
            {
                return NumCtl.Minimum;
            }
            set
            {
                NumCtl.Minimum = value;
            }
        }
        /// <summary>
        /// 編集可能な値の最大値
        /// </summary>
        public decimal Maximum
        {
            get
            {
                return NumCtl.Maximum;
            }
            set
            {
                NumCtl.Maximum = value;
            }
        }
        /// <summary>
        /// コントロールの値の取得/設定
        /// </summary>
        public decimal Value
        {
            get
            {
                return NumCtl.Value;
            }
            set
            {
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside
                // Minimum..Maximum, so callers must keep assignments in range.
                NumCtl.Value = value;
            }
        }
        /// <summary>
        /// コントロールのテキスト文字列の配置
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get
            {
                return NumCtl.TextAlign;
            }
            set
            {
                NumCtl.TextAlign = value;
            }
        }

        // 値が変更されたときに発生する
        public event EventHandler ValueChanged
        {
            add
            {
                // Handlers go onto NumCtl itself, so the sender they receive is the inner
                // NumericUpDown, not this control.
                NumCtl.ValueChanged += value;
            }
            remove
            {
                NumCtl.ValueChanged -= value;
            }
        }

        public NumericUpDown NumericUpDownControl
        {
            get
            {
                // Gives callers direct access to settings not wrapped here, such as DecimalPlaces
                // or Increment.
                return NumCtl;
            }
        }

        public FormulaNumericControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 計算ダイアログを表示する
        /// </summary>
        private void FormulaBtn_Click(object sender, EventArgs e)
        {
            using (var dlg = new CalculateDialog())
            {
                // Cancel or closing the dialog leaves Value untouched.
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // A result outside Minimum..Maximum is clamped into range, as NumericUpDown does with
                // typed input. A set that changes the value raises ValueChanged.
                this.Value = Math.Min(Math.Max(dlg.Value, this.Minimum), this.Maximum);
            }
        }
    }
}
