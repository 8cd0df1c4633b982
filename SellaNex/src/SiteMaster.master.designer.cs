namespace be.evtevik.SellaNex
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::System.Web.UI.WebControls.Label lblWelcome;
        protected global::System.Web.UI.WebControls.Button btnLogout;
        protected global::System.Web.UI.WebControls.Menu NavigationMenu;
        protected global::System.Web.UI.WebControls.Panel pnlSeasonSelect;
        protected global::System.Web.UI.WebControls.Label lblSeason;
        protected global::System.Web.UI.WebControls.DropDownList ddlSeason;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
