/*
 * A yes/no confirmation built on BaseDialog by relabelling its OK and Cancel buttons, so callers
 * test for DialogResult.OK to mean yes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Common.Dialog
{
    /// <summary>
    /// はい／いいえの確認ダイアログ。はいはDialogResult.OK、いいえはDialogResult.Cancel
    /// </summary>
    public class YesNoDialog : BaseDialog
    {
        private Label MessageLbl;

        public YesNoDialog(string message)
        {
            // The base constructor has already created OKBtn and CancelBtn, so this
            // InitializeComponent can relabel them.
            InitializeComponent();
            this.MessageLbl.Text = message;
        }

        private void InitializeComponent()
        {
            this.MessageLbl = new Label();
            this.SuspendLayout();
            // 
            // MessageLbl
            // 
            this.MessageLbl.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.MessageLbl.Location = new Point(12, 12);
            this.MessageLbl.Name = "MessageLbl";
            this.MessageLbl.Size = new Size(376, 94);
            this.MessageLbl.TabIndex = 1;
            this.MessageLbl.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // OKBtn
            // 
            this.OKBtn.Text = "はい";
            // 
            // CancelBtn
            // 
            this.CancelBtn.Text = "いいえ";
            // 
            // YesNoDialog
            // 
            this.ClientSize = new Size(400, 170);
            this.Controls.Add(this.MessageLbl);
            this.Name = "YesNoDialog";
            this.ResumeLayout(false);
        }
    }
}
