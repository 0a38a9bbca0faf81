<%@ Page Language="C#" Inherits="Print" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Print</title>
</head>
<body>
<form id="form1" runat="server">
    <table width="100%" cellpadding="0" cellspacing="0">
        <tr><td id="tdcDefaultFields" runat="server"></td></tr>
        <tr><td><asp:Label ID="lblErrorMessage" runat="server" ForeColor="Red" EnableViewState="false"></asp:Label></td></tr>
        <tr><td id="tdcPage" runat="server"></td></tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Visible="false" />
    <asp:HiddenField ID="hfrequiredfield" runat="server" />
</form>
</body>
</html>
