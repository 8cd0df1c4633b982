namespace be.evtevik.SellaNex
{
    public partial class Leden
    {
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Panel pnlToolbar;
        protected global::System.Web.UI.WebControls.Menu mnuToolbar;
        protected global::System.Web.UI.WebControls.Table tblLeden;
    }
}
