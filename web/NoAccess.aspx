<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="NoAccess" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
    <h3><asp:Label ID="lblMessage" runat="server" /></h3>
</asp:Content>
