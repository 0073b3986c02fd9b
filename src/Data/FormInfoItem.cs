/*
 * Stores a window's size, location and state in a serializable FormInfoData and persists it
 * through FormInfoItem, a NonvolatileDataItem that uses form.dat by default. Freeze hands the data
 * to the base Save, and Recycle replaces it with whatever Load returns. m_data starts null, so the
 * forwarding properties work only after Data is set or Recycle succeeds.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
namespace Common.Data
{
    [Serializable]
    public class FormInfoData : ISerializable
    {
        /// <summary>
        /// Defaults used when nothing is restored: a 1024 by 768 window at the origin, in the
        /// Normal state.
        /// </summary>
        protected Size m_size = new Size(1024, 768);
        protected Point m_location = new Point(0, 0);
        protected FormWindowState m_state;
        public Size Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
            }
        }
        public Point Location
        {
            get
            {
                return m_location;
            }
            set
            {
                m_location = value;
            }
        }
        public FormWindowState WindowState
        {
            get
            {
                return m_state;
            }
            set
            {
                m_state = value;
            }
        }
        public FormInfoData()
        {
        }
        /// <summary>
        /// The keys read here must match those written in GetObjectData, or previously saved data
        /// will not load.
        /// </summary>
        public FormInfoData(SerializationInfo info, StreamingContext context)
        {
            m_size = (Size)info.GetValue("m_size", typeof(Size));
            m_location = (Point)info.GetValue("m_location", typeof(Point));
            m_state = (FormWindowState)info.GetValue("m_state", typeof(FormWindowState));
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_size", m_size);
            info.AddValue("m_location", m_location);
            info.AddValue("m_state", m_state);
        }
    }
    public class FormInfoItem : NonvolatileDataItem
    {
        protected FormInfoData m_data;
        protected string m_filename = "form.dat";
        public override string FileName
        {
            get
            {
                return m_filename;
            }
            set
            {
                m_filename = value;
            }
        }
        /// <summary>
        /// Write-only: the stored data is read back only through the forwarding properties below.
        /// </summary>
        public FormInfoData Data
        {
            set
            {
                m_data = value;
            }
        }
        public Size Size
        {
            get
            {
                return m_data.Size;
            }
            set
            {
                m_data.Size = value;
            }
        }
        public Point Location
        {
            get
            {
                return m_data.Location;
            }
            set
            {
                m_data.Location = value;
            }
        }
        public FormWindowState WindowState
        {
            get
            {
                return m_data.WindowState;
            }
            set
            {
                m_data.WindowState = value;
            }
        }
        public FormInfoItem()
        {
        }
        public override bool Freeze()
        {
            return Save(m_data);
        }
        /// <summary>
        /// Returns false and leaves m_data null when Load yields nothing or another type; until
        /// Data is set, the forwarding properties then cannot be used.
        /// </summary>
        public override bool Recycle()
        {
            m_data = Load() as FormInfoData;
            return m_data != null;
        }
    }
}
