<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="DashboardDesigner" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
<script type="text/javascript" src="scripts/grid.js"></script>
<script type="text/javascript" src="scripts/dashboard.js"></script>
<asp:ListBox ID="lstSelectedDashboards" runat="server" Rows="4" />
<asp:DropDownList ID="ddlLayoutStyle" runat="server" AutoPostBack="true">
    <asp:ListItem Value="1" Text="1 column" />
    <asp:ListItem Value="2" Text="2 columns" Selected="True" />
    <asp:ListItem Value="3" Text="3 columns" />
</asp:DropDownList>
<table width="100%"><tr><td id="td_dashboard" runat="server"></td></tr></table>
</asp:Content>
