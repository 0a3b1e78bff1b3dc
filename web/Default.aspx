<%@ Page Language="C#" AutoEventWireup="false" Inherits="Core.BaseForm.basePage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>首頁</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>使用者：<span id="userName"><%: UserName %></span></p>
        <p>年度：<span id="defYear"><%: DefYear %></span></p>
        <asp:Button ID="btnQuery" runat="server" Text="查詢" />
        <button type="button" id="btnModify" onclick="openDlg()">修改</button>
    </form>
    <div id="dlg" style="display: none">
        <iframe id="dlgFrame" width="400" height="200"></iframe>
    </div>
    <script type="text/javascript">
        function openDlg() {
            document.getElementById('dlgFrame').src = 'Modify.aspx?formStatus=Edit';
            document.getElementById('dlg').style.display = '';
        }

        function closeDlg(msg) {
            document.getElementById('dlg').style.display = 'none';
            alert(msg);
        }

        function closeDlgAndRefresh(msg, triggerId) {
            closeDlg(msg);
            document.getElementById(triggerId).click();
        }
    </script>
</body>
</html>
