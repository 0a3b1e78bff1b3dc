// Stand-in for the maker's MyLibrary helper library, which can't be had: only the members basePage calls.
using System;
using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    /// <summary>
    /// JavaScript 輔助程式
    /// </summary>
    public static class JavaScriptExt
    {
        /// <summary>
        /// 於目前頁面註冊顯示訊息的 alert 指令碼
        /// </summary>
        /// <param name="msg">訊息字串</param>
        public static void Alert(string msg)
        {
            Page page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterStartupScript(page.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');", true);
        }
    }

    /// <summary>
    /// 列舉輔助程式
    /// </summary>
    public static class EnumExt
    {
        /// <summary>
        /// 將名稱轉為列舉值
        /// </summary>
        public static T GetEnum<T>(string value, bool ignoreCase)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
