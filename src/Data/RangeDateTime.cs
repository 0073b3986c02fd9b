/*
 * Holds an inclusive start and end, unbounded by default, and offers whole-day views of them.
 */
using System;

namespace Common.Data
{
    public class RangeDateTime
    {
        public DateTime StartDate
        {
            get { return new DateTime(m_startdate.Year, m_startdate.Month, m_startdate.Day); }
            set { m_startdate = value; }
        }

        public DateTime EndDate
        {
            get
            {
                // The end is widened to the last millisecond of its day, so 14:00 becomes
                // 23:59:59.999 that day. The last calendar day returns MaxValue directly, because
                // adding a day to it would overflow.
                DateTime ret = new DateTime(m_enddate.Year, m_enddate.Month, m_enddate.Day);
                if (ret == DateTime.MaxValue.Date) return DateTime.MaxValue;
                ret = ret.AddDays(1);
                return ret.AddMilliseconds(-1);
            }
            set { m_enddate = value; }
        }

        public DateTime StartDateTime
        {
            get { return m_startdate; }
            set { m_startdate = value; }
        }

        public DateTime EndDateTime
        {
            get { return m_enddate; }
            set { m_enddate = value; }
        }


        protected DateTime m_startdate = DateTime.MinValue;
        protected DateTime m_enddate = DateTime.MaxValue;

        public RangeDateTime() { }

        public RangeDateTime(DateTime start, DateTime end)
        {
            m_startdate = start;
            m_enddate = end;
        }

        public bool IsWithinRange(DateTime target)
        {
            // This compares the stored values with their times of day, not the day-widened
            // properties.
            return (m_startdate <= target && target <= m_enddate);
        }
    }
}
