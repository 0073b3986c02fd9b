namespace Common.UserControls
{
    partial class FormulaNumericControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NumericUpDown NumCtl;
        private System.Windows.Forms.Button FormulaBtn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.NumCtl = new System.Windows.Forms.NumericUpDown();
            this.FormulaBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.NumCtl)).BeginInit();
            this.SuspendLayout();
            // 
            // NumCtl
            // 
            this.NumCtl.Dock = System.Windows.Forms.DockStyle.Right;
            this.NumCtl.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.NumCtl.Location = new System.Drawing.Point(41, 0);
            this.NumCtl.Name = "NumCtl";
            this.NumCtl.Size = new System.Drawing.Size(324, 36);
            this.NumCtl.TabIndex = 5;
            this.NumCtl.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // FormulaBtn
            // 
            this.FormulaBtn.Dock = System.Windows.Forms.DockStyle.Left;
            this.FormulaBtn.Font = new System.Drawing.Font("メイリオ", 14.25F);
            this.FormulaBtn.Location = new System.Drawing.Point(0, 0);
            this.FormulaBtn.Margin = new System.Windows.Forms.Padding(0);
            this.FormulaBtn.Name = "FormulaBtn";
            this.FormulaBtn.Size = new System.Drawing.Size(38, 36);
            this.FormulaBtn.TabIndex = 6;
            this.FormulaBtn.Text = "fx";
            this.FormulaBtn.UseVisualStyleBackColor = true;
            this.FormulaBtn.Click += new System.EventHandler(this.FormulaBtn_Click);
            // 
            // FormulaNumericControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.FormulaBtn);
            this.Controls.Add(this.NumCtl);
            this.Name = "FormulaNumericControl";
            this.Size = new System.Drawing.Size(365, 36);
            ((System.ComponentModel.ISupportInitialize)(this.NumCtl)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
