/*
 * Season list page whose grid delete is handled in code: the built-in delete is cancelled, the
 * season is deleted by its key inside a transaction, and the grid is bound again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using be.evtevik.SellaNex.Database;
using log4net;
using NHibernate;

namespace be.evtevik.SellaNex
{
    public partial class Seizoenen : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Seizoenen));

        protected Label lblError;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        // DeleteSeason takes the season's id, where the data source would hand it a Season.
        protected void gvSeasons_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Cancelling stops the grid's data source from running its own delete; a SeasonId key
            // that is not a boxed int fails inside the try and is handled like any other error.
            e.Cancel = true;
            ITransaction transaction = SVFasadeImpl.BeginTransaction();
            try {
                SVFasadeImpl.DeleteSeason((int)e.Keys["SeasonId"]);
                transaction.Commit();
            } catch ( Exception ex ) {
                transaction.Rollback();
                Log.Error("Seizoenen.aspx -> Error deleting season.", ex);
                lblError.Text = "Het seizoen kon niet verwijderd worden.";
            }
            ((GridView)sender).DataBind();
        }
    }
}
