<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="ComposeEmail" ValidateRequest="false" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
    <table cellpadding="2" cellspacing="0" class="defaultFont">
        <tr><td class="controlLabelFont">To</td><td><asp:TextBox ID="txtTo" runat="server" CssClass="controlFont" Width="500px"></asp:TextBox></td></tr>
        <tr><td class="controlLabelFont">Cc</td><td><asp:TextBox ID="txtCc" runat="server" CssClass="controlFont" Width="500px"></asp:TextBox></td></tr>
        <tr><td class="controlLabelFont">Bcc</td><td><asp:TextBox ID="txtBcc" runat="server" CssClass="controlFont" Width="500px"></asp:TextBox></td></tr>
        <tr><td class="controlLabelFont">Subject</td><td><asp:TextBox ID="txtSubject" runat="server" CssClass="controlFont" Width="500px"></asp:TextBox></td></tr>
        <tr><td class="controlLabelFont" valign="top">Message</td><td><asp:TextBox ID="txtBody" runat="server" CssClass="controlFont" TextMode="MultiLine" Rows="12" Width="500px"></asp:TextBox></td></tr>
        <tr><td></td><td><asp:Button ID="btnSend" runat="server" Text="Send" OnClick="btnSend_Click" /> <asp:Label ID="lblMessage" runat="server" EnableViewState="false"></asp:Label></td></tr>
    </table>
</asp:Content>
