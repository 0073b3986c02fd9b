using System;

namespace Common.UserControls
{
    /// <summary>
    /// 項目の選択タイプ
    /// </summary>
    public enum ItemSelectType
    {
        /// <summary>
        /// 選択しない
        /// </summary>
        None = 0,
        /// <summary>
        /// 排他選択
        /// </summary>
        Single,
        /// <summary>
        /// 複数選択
        /// </summary>
        Multi
    }
}
