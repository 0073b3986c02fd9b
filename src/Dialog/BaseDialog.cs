/*
 * Base for modal dialogs with an OK and a Cancel button, which close the dialog with
 * DialogResult.OK or Cancel. Derived dialogs add their controls and set their own ClientSize. The
 * Load handler then puts Cancel 12 pixels from the bottom-right corner and OK 6 pixels to its
 * left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Dialog
{
    /// <summary>
    /// ダイアログの基底。右下にOKボタンとキャンセルボタンを持つ
    /// </summary>
    public class BaseDialog : Form
    {
        protected Button OKBtn;
        protected Button CancelBtn;

        public BaseDialog()
        {
            InitializeComponent();
        }

        private void BaseDialog_Load(object sender, EventArgs e)
        {
            // Mono does not move anchored buttons when a derived dialog sets its ClientSize inside
            // SuspendLayout, so they are placed at the bottom right once the size is final.
            this.CancelBtn.Location = new Point(this.ClientSize.Width - this.CancelBtn.Width - 12, this.ClientSize.Height - this.CancelBtn.Height - 12);
            this.OKBtn.Location = new Point(this.CancelBtn.Left - this.OKBtn.Width - 6, this.CancelBtn.Top);
        }

        private void InitializeComponent()
        {
            this.OKBtn = new Button();
            this.CancelBtn = new Button();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OKBtn.DialogResult = DialogResult.OK;
            this.OKBtn.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.OKBtn.Location = new Point(42, 148);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new Size(120, 40);
            this.OKBtn.TabIndex = 10;
            this.OKBtn.Text = "OK";
            this.OKBtn.UseVisualStyleBackColor = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.CancelBtn.Location = new Point(168, 148);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(120, 40);
            this.CancelBtn.TabIndex = 11;
            this.CancelBtn.Text = "キャンセル";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // BaseDialog
            // 
            this.AcceptButton = this.OKBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(300, 200);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.BaseDialog_Load);
            this.ResumeLayout(false);
        }
    }
}
