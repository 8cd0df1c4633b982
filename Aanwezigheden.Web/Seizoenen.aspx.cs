/*
 * Handles the season list page: deleting a row in the season grid removes that season through the
 * facade inside a transaction, shows a message on failure and rebinds the grid.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using log4net;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Seizoenen : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Seizoenen));

        protected Label lblError;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        // DeleteSeason takes the season's id, where the data source would hand it a Season.
        protected void gvSeasons_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Cancelling stops the grid from running its own delete; the facade call and the
            // rebind below do the work instead.
            e.Cancel = true;
            var tx = SVFasadeImpl.BeginTransaction();
            try
            {
                // Needs Id among the grid's data keys and holding an int, otherwise the cast
                // throws and the catch shows the error.
                SVFasadeImpl.DeleteSeason((int)e.Keys["Id"]);
                tx.Commit();
            }
            catch (Exception ex)
            {
                tx.Rollback();
                Log.Error("Seizoenen.aspx -> Error deleting season.", ex);
                lblError.Text = "Het seizoen kon niet verwijderd worden.";
            }
            ((GridView)sender).DataBind();
        }
    }
}
