using System;
using System.Collections.Generic;

namespace Common.Util.Convert
{
    /// <summary>
    /// CSVへの変換を行うためのコンバートインターフェイス
    /// </summary>
    public interface ICsv
    {
        /// <summary>
        /// CSVに変換する
        /// </summary>
        /// <returns></returns>
        List<string> ToCSV();


        /// <summary>
        /// CSVから格納する
        /// </summary>
        /// <param name="strlist"></param>
        void FromCSV(List<string> strlist);
    }
}
