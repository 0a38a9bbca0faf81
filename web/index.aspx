<%@ Page Language="C#" Inherits="index" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sign in</title>
    <link rel="stylesheet" href="App_Themes/LightBlueTheme/lightblue.css" />
</head>
<body>
<form id="form1" runat="server">
<table style="margin:40px auto" cellpadding="4">
    <tr><td>Company id</td><td><asp:TextBox ID="txtCompanyId" runat="server" /></td></tr>
    <tr><td>User id</td><td><asp:TextBox ID="txtUserId" runat="server" /></td></tr>
    <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
    <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" /></td></tr>
    <tr><td></td><td><asp:Label ID="lblMessage" runat="server" CssClass="error" /></td></tr>
</table>
</form>
</body>
</html>
