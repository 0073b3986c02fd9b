/*
 * Lets the user pick a date range with two date pickers and a day, month or year toggle. Any
 * change to either picker or to the toggle runs SetRangeDate, which snaps the other picker to
 * match the chosen unit and copies both values into m_target. Callers read the range back through
 * TargetRange, StartDate and EndDate. When the dialog is shown, the pickers are loaded from
 * m_target, so StartDate and EndDate take effect when set before showing.
 */
using Common.Data;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Common.Dialog
{
    public class SelectRangeDateDialog : BaseDialog
    {
        private IContainer components;
        private DateTimePicker BeginDatePic;
        private DateTimePicker EndDatePic;
        private Label label1;
        private RadioButton DayRBtn;
        private RadioButton MonthRBtn;
        private RadioButton YearRBtn;
        /// <summary>
        /// Sets only the start picker; its ValueChanged handler then derives the end date.
        /// </summary>
        public DateTime Target
        {
            set
            {
                BeginDatePic.Value = value.Date;
            }
        }
        public RangeDateTime TargetRange
        {
            get
            {
                return m_target;
            }
        }
        public DateTime StartDate
        {
            get
            {
                return m_target.StartDate;
            }
            set
            {
                m_target.StartDate = value;
            }
        }
        public DateTime EndDate
        {
            get
            {
                return m_target.EndDate;
            }
            set
            {
                m_target.EndDate = value;
            }
        }
        public bool IsDay
        {
            get
            {
                return DayRBtn.Checked;
            }
            set
            {
                DayRBtn.Checked = value;
            }
        }
        public bool IsMonth
        {
            get
            {
                return MonthRBtn.Checked;
            }
            set
            {
                MonthRBtn.Checked = value;
            }
        }
        public bool IsYear
        {
            get
            {
                return YearRBtn.Checked;
            }
            set
            {
                YearRBtn.Checked = value;
            }
        }
        /// <summary>
        /// Starts as the widest range the pickers accept, so a dialog with no range set opens at
        /// the pickers' limits.
        /// </summary>
        protected RangeDateTime m_target = new RangeDateTime(DateTimePicker.MinimumDateTime, DateTimePicker.MaximumDateTime);
        public SelectRangeDateDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// prioritybegin says which picker the user changed: that one is kept, or snapped within
        /// its unit, and the other follows it. Each assignment to a picker can raise that picker's
        /// ValueChanged handler and re-enter this method from the other side.
        /// </summary>
        protected void SetRangeDate(bool prioritybegin)
        {
            if (prioritybegin)
            {
                if (IsDay)
                {
                    EndDatePic.Value = BeginDatePic.Value;
                }
                if (IsMonth)
                {
                    BeginDatePic.Value = Common.Util.Convert.DateTime.FirstOfMonth(BeginDatePic.Value);
                    EndDatePic.Value = Common.Util.Convert.DateTime.LastOfMonth(BeginDatePic.Value);
                }
                if (IsYear)
                {
                    BeginDatePic.Value = Common.Util.Convert.DateTime.FirstOfFiscalYear(BeginDatePic.Value);
                    EndDatePic.Value = Common.Util.Convert.DateTime.LastOfFiscalYear(BeginDatePic.Value);
                }
            }
            else
            {
                if (IsDay)
                {
                    BeginDatePic.Value = EndDatePic.Value;
                }
                // The end date is snapped first, and the start date is derived from the snapped
                // end, mirroring the begin branch.
                if (IsMonth)
                {
                    EndDatePic.Value = Common.Util.Convert.DateTime.LastOfMonth(EndDatePic.Value);
                    BeginDatePic.Value = Common.Util.Convert.DateTime.FirstOfMonth(EndDatePic.Value);
                }
                if (IsYear)
                {
                    EndDatePic.Value = Common.Util.Convert.DateTime.LastOfFiscalYear(EndDatePic.Value);
                    BeginDatePic.Value = Common.Util.Convert.DateTime.FirstOfFiscalYear(EndDatePic.Value);
                }
            }
            // Both picker values are copied after snapping, so m_target matches what is displayed.
            m_target.StartDate = BeginDatePic.Value;
            m_target.EndDateTime = EndDatePic.Value;
        }
        /// <summary>
        /// Shared by all three toggles. CheckedChanged fires both for the button turned off and for
        /// the one turned on, so a switch recomputes the range twice, each time keeping the start
        /// date.
        /// </summary>
        private void OnTargetCheckedChanged(object sender, EventArgs e)
        {
            SetRangeDate(true);
        }
        private void BeginDatePic_ValueChanged(object sender, EventArgs e)
        {
            SetRangeDate(true);
        }
        private void EndDatePic_ValueChanged(object sender, EventArgs e)
        {
            SetRangeDate(false);
        }
        /// <summary>
        /// Pushes the stored range into the pickers. Each assignment triggers the ValueChanged
        /// handlers, so the range is re-snapped to the selected unit, which is day by default.
        /// </summary>
        private void SelectRangeDateDialog_Shown(object sender, EventArgs e)
        {
            BeginDatePic.Value = m_target.StartDate;
            EndDatePic.Value = m_target.EndDateTime;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls and wires their handlers. All three unit toggles share
        /// OnTargetCheckedChanged, and DayRBtn starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.BeginDatePic = new DateTimePicker();
            this.EndDatePic = new DateTimePicker();
            this.label1 = new Label();
            this.DayRBtn = new RadioButton();
            this.MonthRBtn = new RadioButton();
            this.YearRBtn = new RadioButton();
            this.SuspendLayout();
            // 
            // BeginDatePic
            // 
            this.BeginDatePic.CustomFormat = "yyyy/MM/dd";
            this.BeginDatePic.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.BeginDatePic.Format = DateTimePickerFormat.Custom;
            this.BeginDatePic.Location = new Point(91, 12);
            this.BeginDatePic.Name = "BeginDatePic";
            this.BeginDatePic.Size = new Size(163, 36);
            this.BeginDatePic.TabIndex = 1;
            this.BeginDatePic.ValueChanged += new EventHandler(this.BeginDatePic_ValueChanged);
            // 
            // EndDatePic
            // 
            this.EndDatePic.CustomFormat = "yyyy/MM/dd";
            this.EndDatePic.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.EndDatePic.Format = DateTimePickerFormat.Custom;
            this.EndDatePic.Location = new Point(91, 82);
            this.EndDatePic.Name = "EndDatePic";
            this.EndDatePic.Size = new Size(163, 36);
            this.EndDatePic.TabIndex = 1;
            this.EndDatePic.ValueChanged += new EventHandler(this.EndDatePic_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.label1.Location = new Point(154, 51);
            this.label1.Name = "label1";
            this.label1.Size = new Size(31, 28);
            this.label1.TabIndex = 2;
            this.label1.Text = "～";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // DayRBtn
            // 
            this.DayRBtn.Anchor = AnchorStyles.None;
            this.DayRBtn.Appearance = Appearance.Button;
            this.DayRBtn.AutoSize = true;
            this.DayRBtn.Checked = true;
            this.DayRBtn.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.DayRBtn.Location = new Point(71, 172);
            this.DayRBtn.Name = "DayRBtn";
            this.DayRBtn.Size = new Size(41, 38);
            this.DayRBtn.TabIndex = 3;
            this.DayRBtn.TabStop = true;
            this.DayRBtn.Text = "日";
            this.DayRBtn.UseVisualStyleBackColor = true;
            this.DayRBtn.CheckedChanged += new EventHandler(this.OnTargetCheckedChanged);
            // 
            // MonthRBtn
            // 
            this.MonthRBtn.Anchor = AnchorStyles.None;
            this.MonthRBtn.Appearance = Appearance.Button;
            this.MonthRBtn.AutoSize = true;
            this.MonthRBtn.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.MonthRBtn.Location = new Point(148, 172);
            this.MonthRBtn.Name = "MonthRBtn";
            this.MonthRBtn.Size = new Size(41, 38);
            this.MonthRBtn.TabIndex = 3;
            this.MonthRBtn.Text = "月";
            this.MonthRBtn.UseVisualStyleBackColor = true;
            this.MonthRBtn.CheckedChanged += new EventHandler(this.OnTargetCheckedChanged);
            // 
            // YearRBtn
            // 
            this.YearRBtn.Anchor = AnchorStyles.None;
            this.YearRBtn.Appearance = Appearance.Button;
            this.YearRBtn.AutoSize = true;
            this.YearRBtn.Font = new Font("メイリオ", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.YearRBtn.Location = new Point(225, 172);
            this.YearRBtn.Name = "YearRBtn";
            this.YearRBtn.Size = new Size(41, 38);
            this.YearRBtn.TabIndex = 3;
            this.YearRBtn.Text = "年";
            this.YearRBtn.UseVisualStyleBackColor = true;
            this.YearRBtn.CheckedChanged += new EventHandler(this.OnTargetCheckedChanged);
            // 
            // SelectRangeDateDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(339, 307);
            this.Controls.Add(this.YearRBtn);
            this.Controls.Add(this.MonthRBtn);
            this.Controls.Add(this.DayRBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.EndDatePic);
            this.Controls.Add(this.BeginDatePic);
            this.Name = "SelectRangeDateDialog";
            this.Shown += new EventHandler(this.SelectRangeDateDialog_Shown);
            this.Controls.SetChildIndex(this.OKBtn, 0);
            this.Controls.SetChildIndex(this.CancelBtn, 0);
            this.Controls.SetChildIndex(this.BeginDatePic, 0);
            this.Controls.SetChildIndex(this.EndDatePic, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.DayRBtn, 0);
            this.Controls.SetChildIndex(this.MonthRBtn, 0);
            this.Controls.SetChildIndex(this.YearRBtn, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
