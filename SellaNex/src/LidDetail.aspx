<%@ Page Title="Lid" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.LidDetail" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent">
    <script type="text/javascript">
        function showDeleteConfirmation(visible) {
            document.getElementById('deleteConfirmation').style.display = visible ? 'block' : 'none';
        }
    </script>
</asp:Content>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2><asp:Label ID="lblHeading" runat="server" /></h2>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    <asp:Menu ID="mnuToolbar" runat="server" Orientation="Horizontal" OnMenuItemClick="mnuToolbar_MenuItemClick">
        <Items>
            <asp:MenuItem Text="Opslaan" Value="Save" />
            <asp:MenuItem Text="Verwijderen" Value="Delete" NavigateUrl="javascript:showDeleteConfirmation(true);" />
        </Items>
    </asp:Menu>
    <div id="deleteConfirmation" style="display: none;">
        Wilt u dit lid en al zijn aanwezigheden verwijderen?
        <asp:LinkButton ID="lbtnContinueDelete" runat="server" Text="Ja, verwijderen" OnClick="lbtnContinueDelete_Click" />
        <a href="javascript:showDeleteConfirmation(false);">Nee</a>
    </div>
    <asp:Panel ID="pnlMemberInfo" runat="server">
        <asp:Label ID="lblMemberId" runat="server" Visible="false" />
        <table>
            <tr><td>Naam:</td><td><asp:TextBox ID="txtName" runat="server" Enabled="false" /></td></tr>
            <tr><td>Straat:</td><td><asp:TextBox ID="txtStreet" runat="server" Enabled="false" /></td></tr>
            <tr><td>Postcode:</td><td><asp:TextBox ID="txtPostalcode" runat="server" Enabled="false" /></td></tr>
            <tr><td>Gemeente:</td><td><asp:TextBox ID="txtCity" runat="server" Enabled="false" /></td></tr>
            <tr><td>Telefoon:</td><td><asp:TextBox ID="txtHomePhone" runat="server" Enabled="false" /></td></tr>
            <tr><td>GSM:</td><td><asp:TextBox ID="txtGsm" runat="server" Enabled="false" /></td></tr>
            <tr><td>Telefoon werk:</td><td><asp:TextBox ID="txtWorkPhone" runat="server" Enabled="false" /></td></tr>
            <tr><td>Email:</td><td><asp:TextBox ID="txtEmail" runat="server" Enabled="false" /></td></tr>
            <tr><td>Rekening nummer:</td><td><asp:TextBox ID="txtAccount" runat="server" Enabled="false" /></td></tr>
            <tr><td>Familiale:</td><td><asp:TextBox ID="txtFamilyInsurance" runat="server" Enabled="false" /></td></tr>
            <tr><td>VWB nummer:</td><td><asp:TextBox ID="txtVWBNumber" runat="server" Enabled="false" /></td></tr>
            <tr><td>Geboortedatum (DD/MM/YYYY):</td><td><asp:TextBox ID="txtBirthDate" runat="server" Enabled="false" /></td></tr>
        </table>
    </asp:Panel>
    <h3><asp:Label ID="lblPresences" runat="server" /></h3>
    <asp:Table ID="tblPresences" runat="server">
        <asp:TableHeaderRow CssClass="headerRow">
            <asp:TableHeaderCell Text="Datum" />
            <asp:TableHeaderCell Text="Activiteit" />
            <asp:TableHeaderCell Text="Categorie" />
            <asp:TableHeaderCell Text="Aanwezig" />
            <asp:TableHeaderCell Text="Clubkledij" />
            <asp:TableHeaderCell Text="Helm" />
            <asp:TableHeaderCell Text="Aanwezig op stop" />
        </asp:TableHeaderRow>
    </asp:Table>
</asp:Content>
