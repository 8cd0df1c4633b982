<%@ Page Title="Activiteiten" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.Activiteiten" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent">
    <script type="text/javascript">
        function showPresences(id) { window.location = 'Aanwezigheden.aspx?id=' + id; }
    </script>
</asp:Content>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2><asp:Label ID="lblHeading" runat="server" Text="Activiteiten" /></h2>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    <asp:Table ID="tblActiviteiten" runat="server">
        <asp:TableHeaderRow CssClass="tableHeader">
            <asp:TableHeaderCell Text="Aanwz." />
            <asp:TableHeaderCell Text="Activiteit" />
            <asp:TableHeaderCell Text="Begin" />
            <asp:TableHeaderCell Text="Einde" />
            <asp:TableHeaderCell Text="Categorie" />
        </asp:TableHeaderRow>
    </asp:Table>
</asp:Content>
