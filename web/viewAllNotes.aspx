<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="viewAllNotes" %>
<asp:Content ID="cntNotes" ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
    <table width="100%" cellpadding="0" cellspacing="0">
        <tr><td id="tdNotes" runat="server"></td></tr>
        <tr><td align="center"><input type="button" value="Back" onclick="history.back();" /></td></tr>
    </table>
</asp:Content>
