/*
 * Runs the web site and tests it end to end over HTTP. Site runs start.sh from the nearest
 * ancestor folder that holds it, deletes the old trace log, polls the root URL until it answers
 * with success, and kills the whole process tree when disposed. SiteTests shares one Site across
 * its tests through IClassFixture. Posts to Modify.aspx first fetch the page so its hidden state
 * fields can be sent back.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Core.Tests;

/// <summary>
/// 以 start.sh 啟動站台，結束時停止整個程序樹
/// </summary>
public sealed class Site : IDisposable
{
    public const string Url = "http://127.0.0.1:8080/";
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    public static readonly string Log = Path.Combine(Root, "web/App_Data/trace.log");
    readonly Process server;

    public Site()
    {
        // The log is deleted before start-up so the trace test only reads lines written by this
        // run.
        if (File.Exists(Log)) File.Delete(Log);
        server = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root })!;
        using var client = new HttpClient();
        // Polls once a second for up to three minutes; a refused connection surfaces from Result
        // as AggregateException and is swallowed so the loop retries.
        for (var deadline = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
        {
            try
            {
                if (client.GetAsync(Url).Result.IsSuccessStatusCode) return;
            }
            catch (AggregateException) { }
            // Stops waiting as soon as start.sh has exited, and kills any leftover processes
            // before throwing.
            if (server.HasExited || DateTime.Now > deadline)
            {
                Dispose();
                throw new TimeoutException("站台未啟動");
            }
        }
    }

    /// <summary>
    /// Kill(true) ends the whole tree, not just bash, so the server the script started stops too.
    /// </summary>
    public void Dispose() => server.Kill(true);

    /// <summary>
    /// Walks up from the test binary folder; TrimEnd('/') keeps a trailing slash from making
    /// GetDirectoryName return the same folder.
    /// </summary>
    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "start.sh")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/'))!);
}

/// <summary>
/// 經由站台測試 basePage 的各項工作；每個測試各有自己的 Session
/// </summary>
public class SiteTests : IClassFixture<Site>
{
    /// <summary>
    /// xUnit builds a new instance per test, and the default handler keeps cookies, so each test
    /// gets its own session.
    /// </summary>
    readonly HttpClient client = new();

    string Get(string path) => client.GetStringAsync(Site.Url + path).Result;

    /// <summary>
    /// 開啟 Modify.aspx，再帶著它的 __VIEWSTATE 及 __EVENTVALIDATION 回傳
    /// </summary>
    string PostModify(params (string Name, string Value)[] fields)
    {
        // The pattern expects the name, id and value attributes in that order; the test's fields
        // are appended after the hidden state pairs.
        var form = Regex.Matches(Get("Modify.aspx"), "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .Select(m => KeyValuePair.Create(m.Groups[1].Value, m.Groups[2].Value))
            .Concat(fields.Select(f => KeyValuePair.Create(f.Name, f.Value)));
        return client.PostAsync(Site.Url + "Modify.aspx", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// The last two cases expect Edit to be read even when formStatus is lowercase, follows a key
    /// written as "&amp;amp;", or follows a key with no value.
    /// </summary>
    [Theory]
    [InlineData("Modify.aspx?formStatus=edit", "Edit")]
    [InlineData("Modify.aspx", "New")]
    [InlineData("Modify.aspx?x=1&amp;formstatus=Edit", "Edit")]
    [InlineData("Modify.aspx?foo&formStatus=Edit", "Edit")]
    public void OpeningAPageSetsFormStatusAndCallsProcPageLoad(string path, string status)
    {
        var page = Get(path);
        Assert.Contains($"<span id=\"formStatus\">{status}</span>", page);
        // ProcPageLoad fills the year from the session, where a year never set reads 0.
        Assert.Contains("value=\"0\" name=\"txtYear\"", page);
    }

    [Fact]
    public void SaveKeepsNameAndYearInTheSessionAndRefreshesTheParent()
    {
        Assert.Equal("<script type='text/javascript'>parent.closeDlgAndRefresh('存檔成功', 'btnQuery');</script>",
            PostModify(("txtUserName", "Amy"), ("txtYear", "113"), ("btnSave", "存檔")));
        var home = Get("");
        Assert.Contains("<span id=\"userName\">Amy</span>", home);
        Assert.Contains("<span id=\"defYear\">113</span>", home);
    }

    [Fact]
    public void CancelClosesTheDialogWithAMessage()
    {
        Assert.Equal("<script type='text/javascript'>parent.closeDlg('取消修改');</script>", PostModify(("btnCancel", "取消")));
    }

    [Fact]
    public void AYearThatIsNotANumberAlertsTheErrorAndSavesNothing()
    {
        // The year "abc" fails to convert, so the alert carries the exception message and the home
        // page still shows an empty name and year 0.
        Assert.Contains("alert('資料修改發生錯誤！\\nInput string was not in a correct format.');",
            PostModify(("txtUserName", "Amy"), ("txtYear", "abc"), ("btnSave", "存檔")));
        var home = Get("");
        Assert.Contains("<span id=\"userName\"></span>", home);
        Assert.Contains("<span id=\"defYear\">0</span>", home);
    }

    [Fact]
    public void TheLifecycleIsTracedIntoTheLogFile()
    {
        Get("");
        Assert.Contains("|TRACE|Core.BaseForm.basePage|sender：ASP.default_aspx！", File.ReadAllText(Site.Log));
    }
}
