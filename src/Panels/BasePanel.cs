/*
 * A base screen control that a BaseForm hosts and swaps in and out. It stores a panel name and
 * display name, keeps the hosting form given to Init, and passes view changes to that form,
 * including the one raised by the back button. Subclasses override the virtual lifecycle and key
 * hooks, whose defaults do nothing or return true. Init has to run before ChangeView or a back
 * click, because both call through m_mainform.
 */
using System;
using System.ComponentModel;
using Common.Forms;
using Common.Manager;

using System.Windows.Forms;
using System.Drawing;
namespace Common.Panels
{
    public class BasePanel : UserControl
    {
        #region プロパティ
        protected string m_panelname = string.Empty;
        public string PanelName
        {
            get
            {
                return m_panelname;
            }
            set
            {
                m_panelname = value;
            }
        }

        protected string m_displayname = string.Empty;
        public string DisplayName
        {
            get
            {
                return m_displayname;
            }
            set
            {
                m_displayname = value;
            }
        }
        /// <summary>
        /// Reads and writes the Visible flag of the designer-created back button, so it works only
        /// after the constructor has run InitializeComponent.
        /// </summary>
        public bool BackButtonVisible
        {
            get
            {
                return this.BackBtn.Visible;
            }
            set
            {
                BackBtn.Visible = value;
            }
        }
        /// <summary>
        /// Calls DataManager.GetInstance on every read, so the panel keeps no reference of its own.
        /// </summary>
        public DataManager DataManager
        {
            get
            {
                return DataManager.GetInstance();
            }
        }
        #endregion
        protected BaseForm m_mainform;
        /// <summary>
        /// This class only stores and returns m_shown through Shown and never sets it itself.
        /// </summary>
        protected bool m_shown = false;

        public bool Shown
        {
            get
            {
                return m_shown;
            }
            set
            {
                m_shown = value;
            }
        }
        public BasePanel()
        {
            InitializeComponent();
        }

        #region 初期化処理パターン
        /// <summary>
        /// Sets the same two fields as the PanelName and DisplayName setters, in one call.
        /// </summary>
        public void SetInfo(string panelname, string displayname)
        {
            m_panelname = panelname;
            m_displayname = displayname;
        }
        /// <summary>
        /// Until this runs m_mainform is null, so ChangeView and the back button would throw
        /// NullReferenceException.
        /// </summary>
        public void Init(BaseForm mainform)
        {
            m_mainform = mainform;
        }

        /// <summary>
        /// Passes viewname and the params array unchanged to the hosting form.
        /// </summary>
        protected void ChangeView(string viewname, params object[] param)
        {
            m_mainform.ChangeView(viewname,param);
        }

        public virtual void Initialize()
        {

        }
        /// <summary>
        /// These hooks return true or do nothing by default, so a subclass overrides only the ones
        /// it needs; the calling form decides what a false return means.
        /// </summary>
        public virtual bool OnPanelShown(params object[] param)
        {
            return true;
        }
        public virtual bool OnPanelActive(bool isHistoryBacking, params object[] param)
        {
            return true;
        }
        public virtual bool OnPanelDeactive(bool isHistoryBacking)
        {
            return true;
        }
        public virtual void OnFormActivate()
        {

        }
        public virtual void OnFormDeactivate()
        {

        }
        private void BackBtn_Click(object sender, EventArgs e)
        {
            // Asks for a view change with an empty name and no parameters, and BaseForm.ChangeView
            // decides what an empty name leads to.
            m_mainform.ChangeView(string.Empty);
        }
        public virtual void OnKeyPress(object sender, KeyPressEventArgs e)
        {

        }
        public virtual void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Leaves SuppressKeyPress false so the key still reaches KeyPress handling; an
            // override can set it to true to swallow the key.
            e.SuppressKeyPress = false;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        protected Button BackBtn;

        private void InitializeComponent()
        {
            this.BackBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BackBtn
            // 
            this.BackBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.BackBtn.Font = new System.Drawing.Font("MS UI Gothic", 20.25F);
            this.BackBtn.Location = new System.Drawing.Point(13, 633);
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.Size = new System.Drawing.Size(142, 45);
            this.BackBtn.TabIndex = 0;
            this.BackBtn.Text = "戻る";
            this.BackBtn.UseVisualStyleBackColor = true;
            this.BackBtn.Click += this.BackBtn_Click;
            // 
            // BasePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(119, 187, 255);
            this.Controls.Add(this.BackBtn);
            this.Name = "BasePanel";
            this.Size = new System.Drawing.Size(1008, 690);
            this.ResumeLayout(false);
        }
    }
}
