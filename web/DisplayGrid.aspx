<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="DisplayGrid" %>
<asp:Content ID="cntGrid" ContentPlaceHolderID="ContentPlaceHolder3" runat="server">
<script type="text/javascript" src="scripts/grid.js"></script>
<%-- no view state: the classes set labels, images and visibility for the request they draw --%>
<asp:PlaceHolder ID="phList" runat="server" EnableViewState="false">
<script type="text/javascript" src="scripts/views.js"></script>
<asp:Label ID="lblDeleteMessage" runat="server" />
<table id="table1" runat="server" width="100%"></table>
<div>
    <asp:Label ID="lblListHeader" runat="server" />
    <asp:ImageButton ID="imgHelp" runat="server" ImageUrl="images/ic_help.png" AlternateText="Help" />
    <asp:DropDownList ID="ddlPageViewType" runat="server" AutoPostBack="true">
        <asp:ListItem Value="LV" Text="List" />
        <asp:ListItem Value="TV" Text="Tree" />
        <asp:ListItem Value="CV" Text="Category" />
    </asp:DropDownList>
    <asp:TextBox ID="txtObjectSearch" runat="server" />
    <asp:Button ID="btnObjectSearch" runat="server" Text="Search" OnClientClick="return SetFirstPage();" />
    <asp:HiddenField ID="hfObjectSearch" runat="server" Value="search" />
    <asp:LinkButton ID="lnkBtnViewAll" runat="server" Text="View All" Visible="false"
        OnClientClick="document.getElementById('ctl00_ContentPlaceHolder3_txtObjectSearch').value='';SetFirstPage();" />
</div>
<div id="panelSearchholder" runat="server">
    <asp:Button ID="btnfilter" runat="server" Text="Filter"
        OnClientClick="document.getElementById('ctl00_ContentPlaceHolder3_hffilterclick').value='1';" />
    <asp:HiddenField ID="hffilterclick" runat="server" />
    <table><asp:PlaceHolder ID="ph_quick_search" runat="server" /></table>
</div>
<div id="panelDynamicGrid" runat="server">
    <input type="button" id="btnAddNewTop" runat="server" value="Add New" />
    <table width="100%">
        <tr><td id="tdDisplayGrid" runat="server"></td></tr>
        <tr><td id="td_dynamic_notes" runat="server"></td></tr>
    </table>
    <asp:ImageButton ID="btnFirst" runat="server" ImageUrl="Images/first.gif" AlternateText="First" />
    <asp:ImageButton ID="btnPrev" runat="server" ImageUrl="Images/back.gif" AlternateText="Previous" />
    <asp:Label ID="lblPageNoInfo" runat="server" />
    <asp:ImageButton ID="btnNext" runat="server" ImageUrl="Images/front.gif" AlternateText="Next" />
    <asp:ImageButton ID="btnLast" runat="server" ImageUrl="Images/last.gif" AlternateText="Last" />
    <asp:Label ID="lblRecordNoInfo" runat="server" />
    <input type="hidden" id="hihCurrentPageId" runat="server" value="1" />
    <input type="hidden" id="hihTotalRecordCount" runat="server" value="0" />
    <input type="hidden" id="hihLastPageId" runat="server" value="0" />
    <input type="button" id="btnAddNew" runat="server" value="Add New" />
</div>
<div id="panelDynamicTree" runat="server">
    <asp:HiddenField ID="hdnParentField" runat="server" />
    <asp:HiddenField ID="hdnChildField" runat="server" />
    <asp:HiddenField ID="hdnPageSetId" runat="server" />
</div>
<div id="panelDynamicCategory" runat="server">
    <asp:HiddenField ID="hdnCategoryPageSetId" runat="server" />
    <asp:HiddenField ID="hdngroupingField" runat="server" />
    <asp:HiddenField ID="hdnCategoryPaging" runat="server" />
    <asp:HiddenField ID="hdnPagePermission" runat="server" />
    <asp:HiddenField ID="hdnCategoryEditPage" runat="server" />
</div>
</asp:PlaceHolder>
</asp:Content>
