/*
 * Decides when a scheduled job is due. CheckTime is called repeatedly with the current time. Its
 * first call schedules the next run through SetNextTime, and every call, under a lock, compares
 * the time with that schedule and reschedules once it fires. Subclasses change only how
 * SetNextTime picks the next time.
 */
using System;
using Common.Util.Log;

namespace Common.Data
{
    /// <summary>
    /// 定時実行を行うタイマー情報
    /// </summary>
    public class TimerInfo
    {
        #region Members

        /// <summary>
        /// 初期化フラグ
        /// </summary>
        protected bool m_inited = false;
        
        /// <summary>
        /// 排他用
        /// </summary>
        protected object m_exclusive = new object();

        /// <summary>
        /// 何時何分
        /// </summary>
        protected TimeSpan m_time = new TimeSpan(0, 0, 0);

        /// <summary>
        /// 次回処理時刻
        /// </summary>
        protected DateTime m_nexttime = DateTime.MinValue;

        /// <summary>
        /// 最終処理時刻
        /// </summary>
        protected DateTime m_lasttime = DateTime.MinValue;

        #endregion

        #region Methods

        public TimerInfo() { }

        public TimerInfo(TimeSpan target) : base()
        {
            m_time = target;
        }

        /// <summary>
        /// 次回時刻を合わせる
        /// </summary>
        /// <param name="now"></param>
        public virtual void SetNextTime(DateTime now)
        {
            //指定時刻を過ぎている場合は翌日に設定
            if (m_time <= now.TimeOfDay)
            {
                now = now.AddDays(1);
            }
            // Seconds of the target are dropped and only its hours and minutes are used. With a
            // target of 09:30 and now at 10:00, the run is set to 09:30:00 the next day, and a now
            // of exactly 09:30 also moves it to the next day.
            m_nexttime = new DateTime(now.Year, now.Month, now.Day, m_time.Hours, m_time.Minutes, 0);
            Logger.Log(string.Format("次回定時処理時刻を {0:yyyy/MM/dd HH:mm:ss} に設定しました。", m_nexttime), Logger.LogType.System);
        }

        /// <summary>
        /// 実行時刻になっているかどうか
        /// </summary>
        /// <returns></returns>
        public bool CheckTime(DateTime now)
        {
            lock (m_exclusive)
            {
                //初回は次回時刻を設定する
                if (!m_inited)
                {
                    m_inited = true;
                    InitTime(now);
                }

                //時刻が戻ったときは次回時刻を再設定
                if (now < m_lasttime)
                {
                    Logger.Log(string.Format("時刻が戻されました。[{0:yyyy/MM/dd HH:mm:ss}] -> [{1:yyyy/MM/dd HH:mm:ss}]", m_lasttime, now), Logger.LogType.System);
                    m_lasttime = now;
                    // Returning false here skips any run that would have been due, and the
                    // schedule restarts from the earlier time.
                    SetNextTime(now);
                    return false;
                }

                m_lasttime = now;
                if (m_nexttime <= now)
                {
                    //次回時刻を設定して終了
                    SetNextTime(now);
                    // The next time counts from now, so several missed periods produce a single
                    // true.
                    return true;
                }

                return false;
            }
        }

        public void InitTime(DateTime now)
        {
            SetNextTime(now);
        }

        #endregion
    }


    public interface ITimerItem
    {
        void OnTimer(DateTime now);
    }
}
