/*
 * Main window that hosts named panels filling its client area and shows one at a time. AddPanel
 * registers and hides a panel. ChangeView asks the current panel and the target panel for consent
 * through their hooks. It then swaps visibility, pushes the previous panel onto a history stack
 * and uses the target's DisplayName as the title. Activation and key events go to the current
 * panel; KeyPreview lets keys pressed inside child controls reach those handlers. Loading and
 * closing consult the DataManager singleton.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Common.Manager;
using Common.Panels;

namespace Common.Forms
{
    /// <summary>
    /// パネルを切り替えて表示するメインフォーム
    /// </summary>
    public class BaseForm : Form
    {
        protected Dictionary<string, BasePanel> m_panels = new Dictionary<string, BasePanel>();
        protected Stack<BasePanel> m_history = new Stack<BasePanel>();
        protected BasePanel m_current;

        protected bool m_closeflg = false;
        /// <summary>
        /// trueのときは終了確認をせずに閉じる
        /// </summary>
        public bool CloseFlg
        {
            get
            {
                return m_closeflg;
            }
            set
            {
                m_closeflg = value;
            }
        }

        public BaseForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// パネル追加
        /// </summary>
        public void AddPanel(BasePanel panel)
        {
            // Registering first means a duplicate PanelName throws before the panel is docked,
            // added to Controls or initialised.
            m_panels.Add(panel.PanelName, panel);
            panel.Dock = DockStyle.Fill;
            panel.Visible = false;
            this.Controls.Add(panel);
            // The panel receives its owning form through Init before Initialize runs.
            panel.Init(this);
            panel.Initialize();
        }

        /// <summary>
        /// 画面切り替え。空文字のときは履歴の一つ前のパネルに戻る
        /// </summary>
        public void ChangeView(string viewname, params object[] param)
        {
            // An empty name requests a back step. The target is the top of the history, and the
            // parameters are replaced by an empty array, so the earlier panel's OnPanelActive
            // receives none.
            bool isHistoryBacking = viewname == string.Empty;
            BasePanel target;
            if (isHistoryBacking)
            {
                if (m_history.Count == 0)
                {
                    return;
                }
                target = m_history.Peek();
                param = new object[0];
            }
            else
            {
                // An unregistered name throws KeyNotFoundException here, before any hook runs.
                target = m_panels[viewname];
            }
            // どれかがfalseを返したら切り替えない
            if (m_current != null && !m_current.OnPanelDeactive(isHistoryBacking))
            {
                return;
            }
            // OnPanelShown runs only until a panel has once been shown. Shown is set only after
            // every hook has agreed, so a refused switch lets the next attempt call it again. A
            // refusal leaves the current panel, the history and the title unchanged.
            if (!target.Shown && !target.OnPanelShown(param))
            {
                return;
            }
            if (!target.OnPanelActive(isHistoryBacking, param))
            {
                return;
            }
            target.Shown = true;
            if (isHistoryBacking)
            {
                // The history changes only after every hook has agreed. Going from list to detail
                // pushes list, so the stack holds [list]. Going back peeks list, switches to it,
                // then pops it, leaving the stack empty.
                m_history.Pop();
            }
            else if (m_current != null)
            {
                m_history.Push(m_current);
            }
            if (m_current != null)
            {
                m_current.Visible = false;
            }
            target.Visible = true;
            m_current = target;
            this.Text = target.DisplayName;
        }

        private void BaseForm_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            // The form is handed to DataManager before LoadMainFormData is called. StartPosition
            // is Manual, so any Location set during loading is kept rather than recentred.
            DataManager.GetInstance().MainForm = this;
            DataManager.GetInstance().LoadMainFormData();
        }

        private void BaseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CloseFlg skips the exit check. Otherwise DataManager.CheckExit decides, and a false
            // result cancels the close.
            if (!m_closeflg && !DataManager.GetInstance().CheckExit(this))
            {
                e.Cancel = true;
            }
        }

        private void BaseForm_Activated(object sender, EventArgs e)
        {
            m_current?.OnFormActivate();
        }

        private void BaseForm_Deactivate(object sender, EventArgs e)
        {
            m_current?.OnFormDeactivate();
        }

        private void BaseForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            m_current?.OnKeyPress(sender, e);
        }

        private void BaseForm_KeyDown(object sender, KeyEventArgs e)
        {
            m_current?.OnKeyDown(sender, e);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1008, 690);
            this.KeyPreview = true;
            this.Name = "BaseForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Activated += new EventHandler(this.BaseForm_Activated);
            this.Deactivate += new EventHandler(this.BaseForm_Deactivate);
            this.FormClosing += new FormClosingEventHandler(this.BaseForm_FormClosing);
            this.Load += new EventHandler(this.BaseForm_Load);
            this.KeyDown += new KeyEventHandler(this.BaseForm_KeyDown);
            this.KeyPress += new KeyPressEventHandler(this.BaseForm_KeyPress);
            this.ResumeLayout(false);
        }
    }
}
