/*
 * Master page that shows navigation, a welcome line and logout for a logged-in user, and keeps the
 * selected season in session. On the first request it fills the season dropdown and makes sure
 * Session["season"] is set. A dropdown change replaces the season in session and raises
 * OnSeasonChanged so the content page can refresh.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Globalization;
using log4net;
using be.evtevik.SellaNex.Database;
using be.evtevik.SellaNex.Database.Objects;

namespace be.evtevik.SellaNex
{
    /// <summary>
    /// Main page/ master of the Application.
    /// </summary>
    public partial class SiteMaster : System.Web.UI.MasterPage
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SiteMaster));

        public int test;

        /// <summary>
        /// Content pages attach to this on each request; it is raised only after the new season is
        /// in session, so handlers read the new value.
        /// </summary>
        public EventHandler OnSeasonChanged;

        protected void Page_Load(object sender, EventArgs e)
        {
            User user = (User)Session["user"];

            #region Lets check if there is a user...
            if ( user == null ) {
                NavigationMenu.Visible = false;
                lblWelcome.Visible = false;
                btnLogout.Visible = false;
            }
            else {
                NavigationMenu.Visible = true;
                lblWelcome.Text = "Welkom " + user.Name.Trim() + ".";
                lblWelcome.Visible = true;
                btnLogout.Visible = true;
            }
            #endregion

            // Dropdown items are added only on the first request; on postbacks the list comes back
            // from view state.
            if ( !IsPostBack ) {
                #region If not postback let fetch the seasons.
                // Get list of seasons in the dropdown list.
                try {
                    System.Collections.Generic.IList<Season> seasons = SVFasadeImpl.GetSeasonList();
                    foreach ( Season season in seasons ) {
                        ddlSeason.Items.Add(new ListItem(season.Name, season.SeasonId.ToString(CultureInfo.InvariantCulture)));
                    }

                    // With no season in session yet, the first season in the list becomes the
                    // default. An empty list makes seasons[0] throw, which the catch only logs,
                    // leaving no season in session.
                    if ( Session["season"] == null ) {
                        ddlSeason.SelectedIndex = 0;
                        Session.Add("season", seasons[0]);
                    }
                    else {
                        ddlSeason.SelectedValue = ((Season)Session["season"]).SeasonId.ToString(CultureInfo.InvariantCulture);
                    }

                } catch ( Exception ex ) {
                    Log.Error("Site.Master -> Error getting seasons list.", ex);
                }
                #endregion
            }
        }

        protected void btnLogout_Click(object sender, EventArgs e)
        {
            // Clearing the session removes both the user and the season, so the next load starts
            // as a visitor and picks a default season again.
            Session.Clear();
            Response.Redirect("~/Default.aspx", false);
        }

        protected void ddlSeason_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                // If looking up the selected season throws, the error is logged, the earlier
                // season stays in session and no event is raised.
                Season season = SVFasadeImpl.GetSeason(int.Parse(ddlSeason.SelectedValue));
                // vewijdere het vorige seizoen.
                Session.Remove("season");
                // stel het nieuwe seizoen in.
                Session.Add("season", season);

                if ( OnSeasonChanged != null ) {
                    OnSeasonChanged(sender, e);
                }

            } catch ( Exception ex ) {
                Log.Error("Site.Master -> Error getting seasons id: ." + ddlSeason.SelectedValue + ".", ex);
            }
            
        }

    }
}
