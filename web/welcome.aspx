<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="welcome" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
    <h3><asp:Label ID="lblWelcome" runat="server" /></h3>
</asp:Content>
