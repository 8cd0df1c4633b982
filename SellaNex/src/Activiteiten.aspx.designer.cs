namespace be.evtevik.SellaNex
{
    public partial class Activiteiten
    {
        protected global::System.Web.UI.WebControls.Label lblHeading;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Table tblActiviteiten;
    }
}
