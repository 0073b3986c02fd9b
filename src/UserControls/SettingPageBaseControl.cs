/*
 * A base control for one settings page. On Load, outside the designer, it calls the virtual
 * SetValues so a subclass can fill its controls. SaveValues is an empty virtual that a subclass
 * overrides to write values back. Title is a plain stored string.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;


namespace Common.UserControls
{
    public class SettingPageBaseControl : UserControl
    {
        /// <summary>
        /// Outside code can only read this flag; this class never changes it, so it stays false
        /// unless a subclass sets it.
        /// </summary>
        protected bool m_edited;
        public bool Edited
        {
            get
            {
                return m_edited;
            }
        }
        protected string m_title = string.Empty;
        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }

        public SettingPageBaseControl()
        {
            InitializeComponent();
        }
        protected virtual void SetValues()
		{
			
		}
        public virtual void SaveValues()
		{
			
		}
        private void SettingPageBaseControl_Load(object sender, EventArgs e)
        {
            // Load also fires in the designer, so this return keeps SetValues overrides from
            // running in design view.
            if (this.DesignMode)
            {
                return;
            }
            SetValues();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SettingPageBaseControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "SettingPageBaseControl";
            this.Size = new System.Drawing.Size(541, 278);
            this.Load += this.SettingPageBaseControl_Load;
            this.ResumeLayout(false);
        }
    }
}
