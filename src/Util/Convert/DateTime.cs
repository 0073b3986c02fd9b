/*
 * Static helpers that snap a date to the start or end of its calendar month, or of a fiscal year
 * running from April to March. Every result is at midnight, dropping the input's time of day.
 */
namespace Common.Util.Convert
{
    /// <summary>
    /// 日付の変換（月初・月末、年度初め・年度末）
    /// </summary>
    public static class DateTime
    {
        /// <summary>
        /// 月初
        /// </summary>
        public static System.DateTime FirstOfMonth(System.DateTime date)
        {
            return new System.DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// 月末
        /// </summary>
        public static System.DateTime LastOfMonth(System.DateTime date)
        {
            // First of the month, plus one month, minus one day handles every month length. In a
            // leap year a February date gives the 29th.
            return FirstOfMonth(date).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// 年度初め（4月1日）。1月～3月は前年の4月から始まる年度に属する
        /// </summary>
        public static System.DateTime FirstOfFiscalYear(System.DateTime date)
        {
            // Months 1 to 3 belong to the fiscal year that began the previous April. Month 4 or
            // later starts in the same year.
            return new System.DateTime(date.Month < 4 ? date.Year - 1 : date.Year, 4, 1);
        }

        /// <summary>
        /// 年度末（3月31日）
        /// </summary>
        public static System.DateTime LastOfFiscalYear(System.DateTime date)
        {
            return FirstOfFiscalYear(date).AddYears(1).AddDays(-1);
        }
    }
}
