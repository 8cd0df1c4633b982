<%@ Page Title="Aanwezigheden" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="be.evtevik.SellaNex.Aanwezigheden" %>
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Aanwezigheden</h2>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    <asp:Panel ID="pnlToolbar" runat="server">
        <asp:Menu ID="mnuToolbar" runat="server" Orientation="Horizontal" OnMenuItemClick="mnuToolbar_MenuItemClick">
            <Items>
                <asp:MenuItem Text="Opslaan" Value="Save" />
            </Items>
        </asp:Menu>
    </asp:Panel>
    <asp:DropDownList ID="lbEventInstance" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lbEventInstance_SelectedIndexChanged" />
    <p><asp:Label ID="lblEventInstance" runat="server" /></p>
    <asp:Panel ID="pnlPresenceList" runat="server">
        <asp:GridView ID="gvPresences" runat="server" DataSourceID="adsPresences" AutoGenerateColumns="false"
            DataKeyNames="MemberId,EventInstanceId,PresenceId">
            <Columns>
                <asp:BoundField DataField="Name" HeaderText="Naam" ReadOnly="true" />
                <asp:TemplateField HeaderText="Aanwezig">
                    <ItemTemplate><asp:CheckBox ID="cbPresent" runat="server" Checked='<%# Bind("Present") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Clubkledij">
                    <ItemTemplate><asp:CheckBox ID="cbInClubClothes" runat="server" Checked='<%# Bind("InClubClothes") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Helm">
                    <ItemTemplate><asp:CheckBox ID="cbWearingHelmet" runat="server" Checked='<%# Bind("WearingHelmet") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Aanwezig op stop">
                    <ItemTemplate><asp:CheckBox ID="cbPresentOnStop" runat="server" Checked='<%# Bind("PresentOnStop") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:ObjectDataSource ID="adsPresences" runat="server" TypeName="be.evtevik.SellaNex.Database.Objects.PresenceRecord"
        DataObjectTypeName="be.evtevik.SellaNex.Database.Objects.PresenceRecord"
        SelectMethod="GetPresenceRecords" UpdateMethod="UpdatePresenceRecord">
        <SelectParameters>
            <asp:ControlParameter Name="eventInstanceId" ControlID="lbEventInstance" PropertyName="SelectedValue" Type="Int32" />
        </SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
