<%@ Page Language="C#" Inherits="ErrorPage" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <p class="error"><asp:Label ID="lblMessage" runat="server" /></p>
    <p><asp:HyperLink ID="lnkSignIn" runat="server" Text="Sign in" /></p>
</body>
</html>
