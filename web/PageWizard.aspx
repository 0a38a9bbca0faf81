<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="DynamicScreen" EnableEventValidation="false" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
    <script type="text/javascript" src="scripts/form.js"></script>
    <script type="text/javascript" src="scripts/grid.js"></script>
    <table width="100%" cellpadding="0" cellspacing="0">
        <tr><td id="tdcDefaultFields" runat="server"></td></tr>
        <tr><td><asp:Label ID="lblErrorMessage" runat="server" ForeColor="Red" EnableViewState="false"></asp:Label></td></tr>
        <tr><td id="tdcPage" runat="server"></td></tr>
        <tr>
            <td align="center">
                <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <input type="button" value="Back" onclick="history.back();" />
            </td>
        </tr>
        <tr><td id="tdRelatedRecords" runat="server"></td></tr>
        <tr><td id="tdDisplayGrid" runat="server"></td></tr>
        <tr><td id="td_dynamic_notes" runat="server"></td></tr>
    </table>
    <asp:HiddenField ID="hfrequiredfield" runat="server" />
    <input type="hidden" id="hih_DelPageId" runat="server" />
    <input type="hidden" id="hih_DelRowId" runat="server" />
</asp:Content>
