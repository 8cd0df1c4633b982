<%@ Page Title="Seizoenen" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.Seizoenen" %>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Seizoenen</h2>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" EnableViewState="false" />
    <asp:GridView ID="gvSeasons" runat="server" DataSourceID="odsSeasons" AutoGenerateColumns="false" DataKeyNames="SeasonId"
        OnRowDeleting="gvSeasons_RowDeleting">
        <Columns>
            <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="Wijzigen" DeleteText="Verwijderen"
                UpdateText="Opslaan" CancelText="Annuleren" />
            <asp:BoundField DataField="Name" HeaderText="Naam" />
            <asp:BoundField DataField="StartDate" HeaderText="Begin (JJJJ-MM-DD)" DataFormatString="{0:yyyy-MM-dd}" ApplyFormatInEditMode="true" />
            <asp:BoundField DataField="EndDate" HeaderText="Einde (JJJJ-MM-DD)" DataFormatString="{0:yyyy-MM-dd}" ApplyFormatInEditMode="true" />
        </Columns>
    </asp:GridView>
    <h3>Nieuw seizoen</h3>
    <asp:DetailsView ID="dvNewSeason" runat="server" DataSourceID="odsSeasons" DefaultMode="Insert" AutoGenerateRows="false">
        <Fields>
            <asp:BoundField DataField="Name" HeaderText="Naam" />
            <asp:BoundField DataField="StartDate" HeaderText="Begin (JJJJ-MM-DD)" />
            <asp:BoundField DataField="EndDate" HeaderText="Einde (JJJJ-MM-DD)" />
            <asp:CommandField ShowInsertButton="true" InsertText="Toevoegen" ShowCancelButton="false" />
        </Fields>
    </asp:DetailsView>
    <asp:ObjectDataSource ID="odsSeasons" runat="server" TypeName="be.evtevik.SellaNex.Database.SVFasadeImpl"
        DataObjectTypeName="be.evtevik.SellaNex.Database.Objects.Season"
        SelectMethod="GetSeasonList" InsertMethod="InsertSeason" UpdateMethod="UpdateSeason" />
</asp:Content>
