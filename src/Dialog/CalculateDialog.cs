/*
 * Evaluates the typed arithmetic expression when the dialog is closed with OK and keeps the result
 * in Value. Cancel or the close box leaves Value unchanged, so it keeps its previous result, or
 * zero if none.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Dialog
{
    /// <summary>
    /// 計算式を入力して値を求めるダイアログ（+ - * /、括弧、小数）
    /// </summary>
    public class CalculateDialog : BaseDialog
    {
        private TextBox FormulaTxt;

        protected decimal m_value;
        /// <summary>
        /// OKで閉じたときの計算結果
        /// </summary>
        public decimal Value
        {
            get
            {
                return m_value;
            }
        }

        public CalculateDialog()
        {
            InitializeComponent();
        }

        private void CalculateDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }
            try
            {
                // DataTable.Compute evaluates the text as a data-column expression, so "(1+2)*4"
                // yields 12, and Convert.ToDecimal turns that number into decimal. When evaluation
                // fails, e.Cancel keeps the dialog open and m_value keeps its old value.
                m_value = System.Convert.ToDecimal(new DataTable().Compute(FormulaTxt.Text, null));
            }
            catch (Exception)
            {
                // 空または不正な計算式のときは閉じない
                MessageBox.Show(this, "計算式が正しくありません。");
                e.Cancel = true;
            }
        }

        private void InitializeComponent()
        {
            this.FormulaTxt = new TextBox();
            this.SuspendLayout();
            // 
            // FormulaTxt
            // 
            this.FormulaTxt.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.FormulaTxt.Location = new Point(12, 12);
            this.FormulaTxt.Name = "FormulaTxt";
            this.FormulaTxt.Size = new Size(276, 36);
            this.FormulaTxt.TabIndex = 1;
            // 
            // CalculateDialog
            // 
            this.ClientSize = new Size(300, 110);
            this.Controls.Add(this.FormulaTxt);
            this.Name = "CalculateDialog";
            this.FormClosing += new FormClosingEventHandler(this.CalculateDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
