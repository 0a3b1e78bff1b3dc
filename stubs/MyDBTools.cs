// Stand-in for the maker's MyDBTools helper library, which can't be had: only the members basePage calls.
using System;

namespace MyDBTools
{
    /// <summary>
    /// 資料轉換輔助程式
    /// </summary>
    public static class ConvertExt
    {
        /// <summary>
        /// 轉為 short，null 或 DBNull 為 0
        /// </summary>
        public static short ToShort(this object value)
        {
            return (value == null || value == DBNull.Value) ? (short)0 : Convert.ToInt16(value);
        }

        /// <summary>
        /// 轉為顯示用的錯誤訊息
        /// </summary>
        public static string ToErrorMsg(this string msg)
        {
            return msg.Trim();
        }
    }
}
