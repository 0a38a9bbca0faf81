<%@ Page Language="C#" Inherits="Lookup" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head>
    <title>Lookup</title>
    <script type="text/javascript">
        function pick(link) {
            window.opener.lookupSelected(link.getAttribute('data-hf'), link.getAttribute('data-tb'), link.getAttribute('data-val'), link.getAttribute('data-text'));
            window.close();
            return false;
        }
    </script>
</head>
<body class="defaultFont">
    <form id="form1" runat="server">
        <asp:TextBox ID="txtSearch" runat="server" CssClass="controlFont"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Literal ID="litRows" runat="server"></asp:Literal>
    </form>
</body>
</html>
