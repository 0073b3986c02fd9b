/*
 * Appends timestamped lines to a per-day file in a log folder beside the application, creating the
 * folder when needed. Exceptions are written as Error entries with their full ToString text,
 * including the stack trace.
 */
using System;
using System.IO;

namespace Common.Util.Log
{
    /// <summary>
    /// ログ出力（プログラムのフォルダのlog/yyyyMMdd.logに追記する）
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// ログの種類
        /// </summary>
        public enum LogType
        {
            System,
            Error
        }

        /// <summary>
        /// タイマーのスレッドからも呼ばれるため書き込みを排他する
        /// </summary>
        private static readonly object m_exclusive = new object();

        /// <summary>
        /// 例外をログに出力する
        /// </summary>
        public static void Log(Exception e)
        {
            Log(e.ToString(), LogType.Error);
        }

        /// <summary>
        /// メッセージをログに出力する
        /// </summary>
        public static void Log(string message, LogType type)
        {
            // The time is read once, so the file name and the line's timestamp always agree, even
            // when a call straddles midnight.
            DateTime now = DateTime.Now;
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            lock (m_exclusive)
            {
                Directory.CreateDirectory(dir);
                // A line reads date and time, the type name in brackets, then the message. An
                // exception message may span several lines, and only the first carries the
                // timestamp.
                File.AppendAllText(Path.Combine(dir, now.ToString("yyyyMMdd") + ".log"), string.Format("{0:yyyy/MM/dd HH:mm:ss} [{1}] {2}{3}", now, type, message, Environment.NewLine));
            }
        }
    }
}
