<%@ Page Language="C#" AutoEventWireup="false" Inherits="Core.BaseForm.basePage" %>
<script runat="server">
    protected override void ProcPageLoad()
    {
        if (!IsPostBack)
        {
            txtUserName.Text = UserName;
            txtYear.Text = DefYear.ToString();
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            DefYear = Convert.ToInt16(txtYear.Text);
        }
        catch (FormatException ex)
        {
            ShowErrorMsg("修改", ex);
            return;
        }

        UserName = txtUserName.Text;
        PageCloseAndRefresh("存檔成功", "btnQuery");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        PageCloseAndBack("取消修改");
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>狀態：<span id="formStatus"><%: FormStatus %></span></p>
        <p>使用者：<asp:TextBox ID="txtUserName" runat="server" /></p>
        <p>年度：<asp:TextBox ID="txtYear" runat="server" /></p>
        <asp:Button ID="btnSave" runat="server" Text="存檔" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
