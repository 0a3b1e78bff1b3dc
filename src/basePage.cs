/*
 * Serves as the base ASP.NET page that function pages inherit. On Init it parses the request URL's
 * query into the QueryString dictionary, sets FormStatus from its formStatus parameter, and makes
 * sure a SearchValue dictionary exists in the session. Load then turns on scroll retention and
 * calls the ProcPageLoad hook, so overrides can already read QueryString and FormStatus. User,
 * year and unit values live in the Session, so every page of the same user shares them. Helper
 * methods write script that closes the parent dialog, or show an alert built from an exception.
 */
using MyDBTools;
using MyLibrary;
using NLog;
using ShareFunc;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Transactions;
using System.Web.UI;

namespace Core.BaseForm
{
    /// <summary>
    /// 所有功能頁面的Page，儲存全域參數及程式
    /// </summary>
    public class basePage : Page
    {
        /// <summary>
        /// 頁面的狀態（共用）
        /// </summary>
        public enum PageFormStatus
        {
            Normal,
            New,
            Edit,
            Delete,
            View,
            DetailNew,
            DetailEdit,
        }

        /// <summary>
        /// One logger per page instance, used only for Trace entries in the lifecycle handlers
        /// below.
        /// </summary>
        protected Logger gLogger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 建立新的basePage類別的新執行個體
        /// </summary>
        public basePage()
        {
            // The handlers are attached in the constructor, so every derived page gets them before
            // the lifecycle events fire, without wiring anything itself.
            Page.Init += Page_Init;
            Page.Load += Page_Load;
            Page.PreRender += Page_PreRender;
            Page.PreRenderComplete += Page_PreRenderComplete;
        }

        /// <summary>
        /// 表單的狀態
        /// </summary>
        public PageFormStatus FormStatus { get; set; }

        /// <summary>
        /// 功能頁面的條件，使用ViewState儲存
        /// </summary>
        protected string Mod
        {
            // ViewState keeps this value across postbacks of the same page, but not when the user
            // moves to another page.
            set { ViewState["Mod"] = value; }
            get { return ViewState["Mod"] as string; }
        }

        /// <summary>
        /// 查詢條件
        /// </summary>
        public Dictionary<string, string> QueryString { get; set; }

        /// <summary>
        /// Session：目前使用者的年度
        /// </summary>
        protected Int16 DefYear
        {
            get
            {
                // Stored in the Session, so the value is shared by all pages of the current user's
                // session.
                return Session["default_Year"].ToShort();
            }
            set
            {
                Session["default_Year"] = value;
            }
        }

        /// <summary>
        /// Session：目前使用者帳戶
        /// </summary>
        protected string UserName
        {
            get
            {
                return Session["default_UserName"] as string;
            }
            set
            {
                Session["default_UserName"] = value;
            }
        }

        /// <summary>
        /// Session：目前使用者編號
        /// </summary>
        protected Int16 UserNo
        {
            get
            {
                return Session["default_UserSysNo"].ToShort();
            }
            set
            {
                Session["default_UserSysNo"] = value;
            }
        }

        /// <summary>
        /// Session：目前登入單位代碼
        /// </summary>
        protected string UnitNo
        {
            get
            {
                return Session["default_UnitNo"] as string;
            }
            set
            {
                Session["default_UnitNo"] = value;
            }
        }

        /// <summary>
        /// Session：目前登入單位簡稱
        /// </summary>
        protected string UnitName
        {
            get
            {
                return Session["default_UnitName"] as string;
            }
            set
            {
                Session["default_UnitName"] = value;
            }
        }

        /// <summary>
        /// Session：目前功能頁面的查詢條件
        /// </summary>
        protected Dictionary<String, String> SearchValue
        {
            get
            {
                // Page_Init puts an empty dictionary here when none exists, so after Init this
                // cast normally has an object to return.
                return (Dictionary<String, String>)Session["SearchValue"];
            }
            set
            {
                Session["SearchValue"] = value;
            }
        }

        /// <summary>
        /// 分頁工具及其條件
        /// </summary>
        protected Core.Model.PageBar PageBar { get; set; }

        /// <summary>
        /// 成功動作時關閉視窗並回傳訊息字串（Modify.aspx專用）
        /// </summary>
        /// <param name="msg">訊息字串</param>
        protected void PageCloseAndBack(String msg)
        {
            // JavaScriptStringEncode escapes quotes and line breaks, so the message cannot end the
            // single-quoted JavaScript literal early.
            String s = "<script type='text/javascript'>parent.closeDlg('" + System.Web.HttpUtility.JavaScriptStringEncode(msg) + "');</script>";

            Response.Write(s);
            // Ending the response stops the rest of the page from running or rendering, so only
            // the script reaches the client.
            Response.End();
        }

        /// <summary>
        /// 成功動作時的關閉視窗並回傳字串重新整理（Modify.aspx專用）
        /// </summary>
        protected void PageCloseAndRefresh(String msg, String triggerId)
        {
            String s = "<script type='text/javascript'>parent.closeDlgAndRefresh('{0}', '{1}');</script>";
            // Both values are encoded before they are placed in the quoted '{0}' and '{1}'
            // arguments of parent.closeDlgAndRefresh.
            Response.Write(String.Format(s, System.Web.HttpUtility.JavaScriptStringEncode(msg), System.Web.HttpUtility.JavaScriptStringEncode(triggerId)));
            Response.End();
        }

        /// <summary>
        /// 顯示錯誤訊息
        /// </summary>
        /// <param name="type">動作類型</param>
        /// <param name="ex"> 錯誤訊息</param>
        protected void ShowErrorMsg(String type, Exception ex)
        {
            String js = "資料" + type + "發生錯誤！" + Environment.NewLine;
            // Only one level is unwrapped: when an exception wraps an inner one that itself wraps
            // a third, the alert shows the middle exception's message.
            if (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            js += ex.Message.ToErrorMsg();

            // The alert text starts with "資料" + type + "發生錯誤！", followed by a line break and the
            // converted message.
            MyLibrary.JavaScriptExt.Alert(js);
        }

        /// <summary>
        /// 網頁初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Init(object sender, EventArgs e)
        {
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());

            // Runs on every request but only creates the dictionary once per session, so search
            // conditions saved by earlier pages are kept.
            if (Session["SearchValue"] == null) Session["SearchValue"] = new Dictionary<string, string>();

            // The URL is HTML-decoded before parsing, so an encoded "&amp;" in the address
            // separates parameters like a plain "&".
            Uri url = new Uri(Server.HtmlDecode(Request.Url.ToString()));
            // The query is decoded as UTF-8, so non-ASCII parameter values come back as readable
            // text.
            NameValueCollection nvc = System.Web.HttpUtility.ParseQueryString(url.Query, Encoding.UTF8);

            // Dictionary.Add throws on a repeated key; ParseQueryString merges repeated names into
            // one comma-joined value, so each key arrives once. A parameter without "=" gives a
            // null key, which Dictionary.Add rejects, so it is skipped.
            Dictionary<string, string> param = new Dictionary<string, string>(nvc.Count);
            foreach (var key in nvc.AllKeys)
            {
                if (key != null) param.Add(key, nvc.Get(key));
            }

            // Replaced on each request, so the values always match the current URL, including on
            // postbacks.
            QueryString = param;

            string formStatus = QueryString.GetValue("formStatus", true);
            // With no formStatus parameter, or an empty one, the page falls back to New rather
            // than Normal; for example, "?id=5" alone gives FormStatus New.
            formStatus = !string.IsNullOrEmpty(formStatus) ? formStatus : PageFormStatus.New.ToString();
            FormStatus = MyLibrary.EnumExt.GetEnum<PageFormStatus>(formStatus, true);
        }

        /// <summary>
        /// 初始化設定後，有連結設定可使用內容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Load(object sender, EventArgs e)
        {
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());

            // Makes ASP.NET restore the browser's scroll position after a postback.
            MaintainScrollPositionOnPostBack = true;

            // Called after the base setup, so a derived page's override sees QueryString,
            // FormStatus and the session dictionary already in place.
            ProcPageLoad();
        }

        /// <summary>
        /// 於所有控制項收到資料後，於畫面描述前執行（可使用控制項屬性）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreRender(object sender, EventArgs e)
        {
            // Only writes a trace entry; it takes no part in rendering.
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }

        /// <summary>
        /// 於PreRender這個事件和解除安裝事件發生前執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // Only writes a trace entry, like the PreRender handler.
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }

        /// <summary>
        /// 功能頁面延伸使用，Page_Load時
        /// </summary>
        protected virtual void ProcPageLoad()
        {
        }
    }
}
