<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="report" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="cntReport" ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
<asp:PlaceHolder ID="phParameters" runat="server" />
<asp:Button ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
<asp:Button ID="btnPDF" runat="server" Text="PDF" OnClick="btnPDF_Click" />
<asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
<asp:Label ID="lblMessage" runat="server" />
<rsweb:ReportViewer ID="rptViewer" runat="server" />
</asp:Content>
