<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="WidgetsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
<script type="text/javascript" src="scripts/grid.js"></script>
<script type="text/javascript" src="scripts/dashboard.js"></script>
<table width="100%"><tr><td id="td_widget" runat="server"></td></tr></table>
<asp:Label ID="lblNoDataMsg" runat="server" CssClass="controllabelfont" />
<asp:GridView ID="wgt_GridView" runat="server" CssClass="Grid_Table" HeaderStyle-CssClass="Grid_Header" AlternatingRowStyle-CssClass="Grid_Row1" />
</asp:Content>
