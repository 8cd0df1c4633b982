namespace be.evtevik.aanwezigheden.web
{

    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::System.Web.UI.WebControls.Label LblWelcome;
        protected global::System.Web.UI.WebControls.Button BtnLogout;
        protected global::System.Web.UI.WebControls.Menu NavigationMenu;
        protected global::System.Web.UI.WebControls.Panel PnlSeasonSelect;
        protected global::System.Web.UI.WebControls.Label LblSeason;
        protected global::System.Web.UI.WebControls.DropDownList DdlSeason;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
