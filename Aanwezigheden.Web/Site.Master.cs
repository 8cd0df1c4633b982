/*
 * Master page shared by the content pages. It shows the navigation, welcome text and logout button
 * only when a user is in session, and on the first load fills the season dropdown and keeps the
 * chosen Season in session under "season". When the dropdown changes on a postback, it loads that
 * season, replaces the session entry and calls OnSeasonChanged so a content page such as LidDetail
 * can refresh.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Globalization;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;
using log4net;

namespace be.evtevik.aanwezigheden.web
{
    public partial class SiteMaster : MasterPage
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SiteMaster));
        public int Test = 0;
        /// <summary>
        /// A public delegate field rather than an event; content pages add handlers with += on each
        /// request, and it is null when none did.
        /// </summary>
        public EventHandler OnSeasonChanged;

        protected void Page_Load(object sender, EventArgs e)
        {
            User user = (User)Session["user"];
            if (user == null)
            {
                NavigationMenu.Visible = false;
                LblWelcome.Visible = false;
                BtnLogout.Visible = false;
            }
            else
            {
                NavigationMenu.Visible = true;
                LblWelcome.Text = "Welkom " + user.Name.Trim() + ".";
                LblWelcome.Visible = true;
                BtnLogout.Visible = true;
            }

            // Page load, get seasons for the dropdown list.
            if (IsPostBack)
            {
                return;
            }
            try
            {
                IList<Season> seasons = SVFasadeImpl.GetSeasonList();
                foreach (Season season in seasons)
                {
                    DdlSeason.Items.Add(new ListItem(season.Name, season.Id.ToString(CultureInfo.InvariantCulture)));   
                }
                // choose first season
                if (Session["season"] == null)
                {
                    DdlSeason.SelectedIndex = 0;
                    // With no season in session yet, the first listed season becomes the
                    // selection; an empty list makes seasons[0] throw, which the catch below only
                    // logs.
                    Session.Add("season", seasons[0]);
                }
                else 
                {
                    // Each new page visit rebuilds the list, so the selection is restored from the
                    // season kept in session.
                    DdlSeason.SelectedValue = ((Season)Session["season"]).Id.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Site.Master -> Error getting seasons list.", ex);
            }
        }


        protected void btnLogout_Click(object sender, EventArgs e)
        {
            // Clearing the session also drops the stored season, so the next login starts again at
            // the first season.
            Session.Clear();
            Response.Redirect("~/Default.aspx", false); 
        }

        protected void ddlSeason_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Season season = SVFasadeImpl.GetSeason(int.Parse(DdlSeason.SelectedValue));
                // The session entry is replaced before the content page is notified, so anything
                // that reads the session during the notification sees the new season.
                Session.Remove("season");
                Session.Add("season", season);

                if (OnSeasonChanged != null)
                {
                    OnSeasonChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Site.Master -> Error getting seasons id: ." + DdlSeason.SelectedValue + ".", ex);
            }
        }
    }

}
