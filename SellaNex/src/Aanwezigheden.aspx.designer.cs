namespace be.evtevik.SellaNex
{
    public partial class Aanwezigheden
    {
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Panel pnlToolbar;
        protected global::System.Web.UI.WebControls.Menu mnuToolbar;
        protected global::System.Web.UI.WebControls.DropDownList lbEventInstance;
        protected global::System.Web.UI.WebControls.Label lblEventInstance;
        protected global::System.Web.UI.WebControls.Panel pnlPresenceList;
        protected global::System.Web.UI.WebControls.GridView gvPresences;
        protected global::System.Web.UI.WebControls.ObjectDataSource adsPresences;
    }
}
