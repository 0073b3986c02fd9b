/*
 * Defines option flags and a sort direction for natural-order text comparison. The flags are bit
 * masks, with number recognition in the low bits and the ignore flags from 0x10000 upward, so
 * NumberAll and IgnoreAll can be combined or tested bitwise. Default enables every number kind and
 * every ignore flag except IgnoreKana.
 */
using System;

namespace Common.Util.Text
{
    // 自然順比較オプション
    [Flags]
    public enum NaturalComparerOptions
    {
        /// <summary>数格納括弧と記号の比較を有効にする</summary>
        Number = 0x00000001,
        /// <summary>ローマ数字比較を有効にする</summary>
        RomanNumber = 0x00000002,
        /// <summary>日本式大文字数比較を有効にする</summary>
        JpRomanNumber = 0x00000004,
        /// <summary>丸付き数比較を有効にする</summary>
        CircleNumber = 0x00000008,
        /// <summary>漢数字比較を有効にする</summary>
        KanjiNumber = 0x00000010,
        /// <summary>__NUMBER_ALL</summary>
        NumberAll = Number | RomanNumber | JpRomanNumber | CircleNumber | KanjiNumber,

        /// <summary>空白を無意味な記号として比較する</summary>
        IgnoreSpace = 0x00010000,
        /// <summary>数の比較をしない</summary>
        IgnoreNumber = 0x00020000,
        /// <summary>半角と全角の比較をしない</summary>
        IgnoreWide = 0x00040000,
        /// <summary>大文字・小文字の比較をしない</summary>
        IgnoreCase = 0x00080000,
        /// <summary>ひらがなとカタカナを比較しない</summary>
        IgnoreKana = 0x00100000,
        /// <summary>__IGNORE_ALL</summary>
        IgnoreAll = IgnoreSpace | IgnoreNumber | IgnoreWide | IgnoreCase | IgnoreKana,

        // 初期設定
        Default = NumberAll | IgnoreSpace | IgnoreNumber | IgnoreWide | IgnoreCase
    }

    /// <summary>
    /// The values are implicit, so None is 0 and is the value of an uninitialized field of this
    /// type.
    /// </summary>
    public enum NaturalSortOrder
    {
        //ソートしない
        None,
        //自然順で昇順にソートする
        Ascending,
        //自然順で降順にソートする
        Descending,
    }
}
