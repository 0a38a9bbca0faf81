<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="WidgetDesigner" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
<script type="text/javascript" src="scripts/grid.js"></script>
<script type="text/javascript" src="scripts/dashboard.js"></script>
<asp:ListBox ID="lstColumns" runat="server" Rows="6" />
<table width="100%"><tr><td id="tdPreview" runat="server"></td></tr></table>
</asp:Content>
