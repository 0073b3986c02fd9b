/*
 * A scrollable list whose ListPanelItem children toggle their own Selected state when clicked and
 * then report to the parent ListPanel. The panel applies its selection mode and raises
 * SelectedIndexChanged. The panel subscribes to its own event, so each change scrolls the affected
 * item into view. Selection state lives on the items, and the panel reads indices back through
 * ListItems.SelectedIndices. An item recolors itself through SelectChanged whenever Selected
 * actually changes. An item reacts to clicks only when its Parent is a ListPanel whose SelectType
 * is not None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

namespace Common.UserControls
{
    public class ListPanel : UserControl
    {
        /// <summary>
        /// Handlers receive the index that was set or clicked, or -1 when the selection was
        /// cleared.
        /// </summary>
        public delegate void SelectedIndexChangedDelegate(object sender, int changeindex);
        protected ListItems m_items = new ListItems();
        protected ItemSelectType m_item_select_type = ItemSelectType.Single;
        /// <summary>
        /// 追加されているItemsを取得します。
        /// </summary>
        public ListItems Items
        {
            get
            {
                return m_items;
            }
        }

        /// <summary>
        /// 選択方式を取得または設定します。
        /// </summary>
        public ItemSelectType SelectType
        {
            get
            {
                return m_item_select_type;
            }
            set
            {
                m_item_select_type = value;
            }
        }

        /// <summary>
        /// 最後に選択されたインデックスを取得または設定します。
        /// </summary>
        public int SelectedIndex
        {
            // Returns whichever index ListItems.SelectedIndices lists first, or -1 when nothing is
            // selected.
            get
            {
                if (m_items.SelectedIndices.Count == 0)
                {
                    return -1;
                }
                return m_items.SelectedIndices[0];
            }
            set
            {
                // A value of -1 clears every item. Any other value clears all items first in
                // Single mode, so one selection remains. In other modes the item is added to the
                // existing selection. Example: with item 1 selected, setting 3 in Single mode
                // leaves only 3 selected, while in Multi mode 1 and 3 are both selected.
                if (value == -1)
                {
                    foreach (ListPanelItem item in m_items)
                    {
                        item.Selected = false;
                    }
                }
                else
                {
                    if (m_item_select_type == ItemSelectType.Single)
                    {
                        foreach (ListPanelItem item in m_items)
                        {
                            item.Selected = false;
                        }
                    }
                    m_items[value].Selected = true;
                }
                // Fires on every set, even when no item changed, so the scroll handler also runs
                // each time.
                if (this.SelectedIndexChanged != null)
                {
                    this.SelectedIndexChanged(this, value);
                }
            }
        }

        /// <summary>
        /// 選択されているアイテムのインデックスのコレクションを取得します。
        /// </summary>
        public List<int> SelectedIndices
        {
            get
            {
                return m_items.SelectedIndices;
            }
        }
        public event SelectedIndexChangedDelegate SelectedIndexChanged;
        public ListPanel()
        {
            this.InitializeComponent();
            // Subscribed in the constructor ahead of any outside handler, so the scroll runs
            // before handlers added later.
            this.SelectedIndexChanged += this.ListPanel_SelectedIndexChanged;
            m_items.Parent = this;
        }

        private void ListPanel_SelectedIndexChanged(object sender, int changeindex)
        {
            // With no items there is nothing to scroll to.
            if (m_items.Count == 0)
            {
                return;
            }
            ListPanelItem item = null;
            // After a clear, the list scrolls back to the first item.
            if (changeindex == -1)
            {
                item = m_items[0];
            }
            else
            {
                item = m_items[changeindex];
            }
            this.ScrollControlIntoView(item);
        }

        /// <summary>
        /// Called by an item after it has already toggled its own Selected state. The setter then
        /// applies the select-type rules on top of that, except for a Multi-mode click that
        /// deselected the item: it stays deselected and only the event is raised.
        /// </summary>
        public void OnItemClick(ListPanelItem sender)
        {
            int changeindex = m_items.IndexOf(sender);
            // Example: in Multi mode a click on selected item 2 has already turned it off, so this
            // branch raises the event with 2 and stops, because going through SelectedIndex would
            // select it again. In Single mode an item never arrives here deselected, because its
            // click handler ignores clicks on an item that is already selected.
            if (m_item_select_type == ItemSelectType.Multi && !sender.Selected)
            {
                this.SelectedIndexChanged?.Invoke(this, changeindex);
                return;
            }
            this.SelectedIndex = changeindex;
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
            // ListPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 12.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "ListPanel";
            this.Size = new System.Drawing.Size(173, 144);
            this.ResumeLayout(false);
        }
    }

    public class ListPanelItem : UserControl
    {
        protected bool m_selected = false;
        /// <summary>
        /// Raised only when Selected actually changes value; the constructor connects it to
        /// SetColor.
        /// </summary>
        protected event EventHandler SelectChanged;
        /// <summary>
        /// SetColor reads these four colors only when Selected changes, so changing a color does
        /// not repaint the item until its next toggle.
        /// </summary>
        protected Color m_selected_backcolor = SystemColors.Highlight;
        protected Color m_selected_forecolor = SystemColors.HighlightText;
        protected Color m_non_selected_backcolor = Color.Transparent;
        protected Color m_non_selected_forecolor = SystemColors.ControlText;

        public Color SelectedBackColor
        {
            get
            {
                return m_selected_backcolor;
            }
            set
            {
                m_selected_backcolor = value;
            }
        }
        public Color SelectedForeColor
        {
            get
            {
                return m_selected_forecolor;
            }
            set
            {
                m_selected_forecolor = value;
            }
        }
        public Color NonSelectedBackColor
        {
            get
            {
                return m_non_selected_backcolor;
            }
            set
            {
                m_non_selected_backcolor = value;
            }
        }
        public Color NonSelectedForeColor
        {
            get
            {
                return m_non_selected_forecolor;
            }
            set
            {
                m_non_selected_forecolor = value;
            }
        }

        /// <summary>
        /// 選択状態を取得または設定します。
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_selected;
            }
            set
            {
                // Setting the current value again does nothing: no event is raised and the colors
                // stay as they are.
                if (m_selected != value)
                {
                    m_selected = value;
                    if (SelectChanged != null)
                    {
                        SelectChanged(this, new EventArgs());
                    }
                }
            }
        }
        /// <summary>
        /// Child controls in this list get no click forwarding. AddIgnore must be called before
        /// Load, because Load wires the handlers once.
        /// </summary>
        protected List<Control> m_ignore_click = new List<Control>();
        public ListPanelItem()
        {
            this.InitializeComponent();
            this.SelectChanged += this.OnSelectChanged;
        }
        /// <summary>
        /// The constructor does not call this, so the selection colors first appear on the first
        /// change of Selected.
        /// </summary>
        protected void SetColor()
        {
            if (m_selected)
            {
                this.BackColor = m_selected_backcolor;
                this.ForeColor = m_selected_forecolor;
            }
            else
            {
                this.BackColor = m_non_selected_backcolor;
                this.ForeColor = m_non_selected_forecolor;
            }
        }
        protected void AddIgnore(Control ctl)
        {
            m_ignore_click.Add(ctl);
        }
        private void OnSelectChanged(object sender, EventArgs e)
        {
            this.SetColor();
        }
        private void ListPanelItem_Click(object sender, EventArgs e)
        {
            // Clicks do nothing unless the item sits directly in a ListPanel whose mode allows
            // selection.
            ListPanel panel = this.Parent as ListPanel;
            if (panel == null || panel.SelectType == ItemSelectType.None)
            {
                return;
            }

            // In Single mode a click never deselects; clicking the selected item does nothing.
            if (panel.SelectType == ItemSelectType.Single && this.Selected)
            {
                return;
            }
            // The item toggles itself before notifying, because OnItemClick reads the new Selected
            // value to choose its branch.
            this.Selected = !this.Selected;
            panel.OnItemClick(this);
        }
        private void ListPanelItem_DoubleClick(object sender, EventArgs e)
        {
            // A double click counts as one more click, so each call toggles the item again.
            this.ListPanelItem_Click(sender, e);
        }
        private void ListPanelItem_Load(object sender, EventArgs e)
        {
            // Wires only the direct children present at Load, so nested controls or children added
            // later do not forward clicks.
            foreach(Control ctl in this.Controls)
            {
                if (!m_ignore_click.Contains(ctl))
                {
                    ctl.Click += this.ListPanelItem_Click;
                    ctl.DoubleClick += this.ListPanelItem_DoubleClick;
                }
            }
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
            // ListPanelItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "ListPanelItem";
            this.Size = new System.Drawing.Size(299, 46);
            this.Load += this.ListPanelItem_Load;
            this.Click += this.ListPanelItem_Click;
            this.DoubleClick += this.ListPanelItem_DoubleClick;
            this.ResumeLayout(false);
        }
    }
}
