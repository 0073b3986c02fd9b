/*
 * Keeps an ordered list of ListPanelItem controls in step with a parent control's Controls
 * collection. Each item is docked to the top and brought to the front, so the Controls order is
 * the reverse of the list order. Remove(int) relies on that mapping, and Up and Down restore it
 * after a move.
 */
using Common.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Common.UserControls
{
	public class ListItems : IEnumerable<ListPanelItem>
	{
		protected Control m_parent;

		protected List<ListPanelItem> m_item = new List<ListPanelItem>();
		public ListPanelItem this[int index] { get { return m_item[index]; } }
		/// <summary>
		/// Returns list positions, not Controls positions, of the items whose Selected is true.
		/// </summary>
		internal List<int> SelectedIndices
		{
			get
			{
				List<int> selected_indices = new List<int>();
				for (int i = 0; i < m_item.Count; i++)
				{
					if (m_item[i].Selected)
					{
						selected_indices.Add(i);
					}
				}
				return selected_indices;
			}
		}
		public int Count { get { return m_item.Count; } }
		internal Control Parent { set { m_parent = value; } }

		internal ListItems()
		{
		}
		internal ListItems(Control parent)
		{
			m_parent = parent;
		}

		public void Add(ListPanelItem item)
		{
			m_item.Add(item);
			m_parent.Controls.Add(item);
			item.Dock = DockStyle.Top;
			item.BringToFront();
		}
		public void Remove(ListPanelItem item)
		{
			m_item.Remove(item);
			m_parent.Controls.Remove(item);
		}
		public void Remove(int index)
		{
			if (index < 0 || m_item.Count - 1 < index)
			{
				return;
			}
			// Because each added item is brought to the front, list index i sits at Controls index
			// Count-1-i. With 4 items, list index 0 is Controls index 3.
			m_parent.Controls.RemoveAt(m_item.Count - 1 - index);
			m_item.RemoveAt(index);
		}
		public void Clear()
		{
			m_item.Clear();
			m_parent.Controls.Clear();
		}
		public void Up(int index, int count)
		{
			if (index < 0 || m_item.Count - 1 < index)
			{
				return;
			}
			if (count < 1)
			{
				return;
			}
			ListPanelItem target = m_item[index];
			m_item.RemoveAt(index);
			// The item moves back by count but stops at 0: index 3 with count 2 lands at 1, and
			// index 2 with count 5 lands at 0.
			m_item.Insert(Math.Max(0, index - count), target);
			// Bringing each item to the front in list order rebuilds the reversed Controls order
			// that Remove(int) expects.
			m_item.ForEach((item) =>
			{
				item.BringToFront();
			});
		}
		public void Down(int index, int count)
		{
			if (index < 0 || m_item.Count - 1 < index)
			{
				return;
			}
			if (count < 1)
			{
				return;
			}
			ListPanelItem target = m_item[index];
			m_item.RemoveAt(index);
			// Insertion is capped at the shortened list's end: with 5 items, index 1 and count 10
			// insert at min(4, 11) = 4, the last slot.
			m_item.Insert(Math.Min(m_item.Count, index + count), target);
			m_item.ForEach((item) =>
			{
				item.BringToFront();
			});
		}
		public int IndexOf(ListPanelItem item)
		{
			return m_item.IndexOf(item);
		}

		public IEnumerator<ListPanelItem> GetEnumerator()
		{
			return m_item.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_item.GetEnumerator();
		}
	}
}
