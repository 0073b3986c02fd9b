/*
 * Replaces the time-of-day schedule of TimerInfo with a fixed period: each time CheckTime fires,
 * the next run is set to the current time plus Interval, which defaults to 24 hours.
 */
using System;
using Common.Util.Log;

namespace Common.Data
{
    /// <summary>
    /// インターバルでのタイマーを持つ情報
    /// </summary>
    public class IntervalTimerInfo : TimerInfo
    {
        /// <summary>
        /// 監視のインターバル
        /// </summary>
        public TimeSpan Interval
        {
            get { return m_interval; }
            set { m_interval = value; }
        }
        protected TimeSpan m_interval = new TimeSpan(24, 0, 0);   //24時間   

        public IntervalTimerInfo() : base() { }

        public IntervalTimerInfo(TimeSpan interval) : base()
        {
            m_interval = interval;
        }

        public override void SetNextTime(DateTime now)
        {
            // The period counts from the moment passed in, so a late check shifts every later run.
            m_nexttime = now.Add(m_interval);
            Logger.Log(string.Format("次回定時処理時刻を {0:yyyy/MM/dd HH:mm:ss} に設定しました。", m_nexttime), Logger.LogType.System);
        }
    }
}
