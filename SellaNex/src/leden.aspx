<%@ Page Title="Leden" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.Leden" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent">
    <script type="text/javascript">
        function showDetail(id) { window.location = 'LidDetail.aspx?mode=edit&id=' + id; }
    </script>
</asp:Content>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Leden</h2>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    <asp:Panel ID="pnlToolbar" runat="server">
        <asp:Menu ID="mnuToolbar" runat="server" Orientation="Horizontal">
            <Items>
                <asp:MenuItem Text="Nieuw lid" Value="New" NavigateUrl="~/LidDetail.aspx?mode=new" />
            </Items>
        </asp:Menu>
    </asp:Panel>
    <asp:Table ID="tblLeden" runat="server" />
</asp:Content>
