<%@ Page Title="Aanmelden" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.Default" %>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <asp:Panel ID="pnlLogin" runat="server" DefaultButton="btnLogin">
        <h2>Aanmelden</h2>
        <asp:Panel ID="Panel1" runat="server">
            <asp:ValidationSummary ID="LoginUserValidationSummary" runat="server" ValidationGroup="LoginUserValidationGroup" />
            <asp:Label ID="lblError" runat="server" ForeColor="Red" />
            <p>
                <asp:Label ID="lblUsername" runat="server" AssociatedControlID="txtUsername" Text="Gebruikersnaam:" />
                <asp:TextBox ID="txtUsername" runat="server" />
                <asp:RequiredFieldValidator ID="UserNameRequired" runat="server" ControlToValidate="txtUsername"
                    ErrorMessage="Gebruikersnaam is verplicht." Text="*" ValidationGroup="LoginUserValidationGroup" />
            </p>
            <p>
                <asp:Label ID="lblPassword" runat="server" AssociatedControlID="txtPassword" Text="Paswoord:" />
                <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="PasswordRequired" runat="server" ControlToValidate="txtPassword"
                    ErrorMessage="Paswoord is verplicht." Text="*" ValidationGroup="LoginUserValidationGroup" />
            </p>
            <asp:Button ID="btnLogin" runat="server" Text="Aanmelden" OnClick="LoginButton_Click" ValidationGroup="LoginUserValidationGroup" />
        </asp:Panel>
    </asp:Panel>
</asp:Content>
