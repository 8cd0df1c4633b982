/*
 * Shows and edits attendance for one activity occurrence: signed-in users pick an occurrence from
 * a drop-down and see its details, and administrators can save every row of the presences grid at
 * once. Page_Load turns anonymous visitors away, limits non-admins to a read-only grid and hooks
 * the master page's season event. On the first request only, it also reads the optional id
 * parameter and fills the drop-down through FillEventList. Changing the selection fetches that
 * occurrence and writes its title, period and category into a label. Saving pushes each grid row
 * through the grid's data source inside one facade transaction and collects per-row failures in
 * the error label.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Aanwezigheden : Page
    {
        #region Fields

        /// <summary>
        /// Id of the occurrence to preselect, kept as an invariant-culture string so it matches the
        /// drop-down item values. It is set only on a first request with a parseable id. On
        /// postbacks, and after a bad or missing id, it stays null, and FillEventList then leaves
        /// the placeholder selected.
        /// </summary>
        private string _eventInstanceId;
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(typeof(Aanwezigheden));

        protected Label lblError;
        protected Panel pnlToolbar;
        protected Menu mnuToolbar;
        protected DropDownList lbEventInstance;
        protected Label lblEventInstance;
        protected Panel pnlPresenceList;
        protected GridView gvPresences;
        protected ObjectDataSource adsPresences;

        #endregion

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // The error label is reset on every request, so a message shows only on the request
            // that raised it.
            lblError.Visible = false;
            lblError.Text = "";
            var user = (User)Session["user"];
            if (user == null)
            {
                // Passing true ends the response here, so nothing below runs for an anonymous
                // visitor and no event handler fires.
                Response.Redirect("Default.aspx", true);
            }
            if (user == null || !user.IsAdmin)
            {
                pnlToolbar.Visible = false;
                gvPresences.Enabled = false;
            }
            else
            {
                gvPresences.Enabled = true;
            }

            // A new page object is created for each request, so the season handler is attached on
            // every load, postbacks included.
            Master.OnSeasonChanged += masterPage_SeasonChanged;

            // Postbacks keep the drop-down as posted and skip the rebuild. Within this page, only
            // a season change refills it.
            if (IsPostBack)
            {
                return;
            }

            try
            {
                // Parsing and reformatting normalizes the id, so "007" becomes "7". A missing id
                // (null) or non-numeric text throws, and the exception is only logged.
                _eventInstanceId = int.Parse(Request.Params["id"]).ToString(
                    CultureInfo.InvariantCulture);
                Log.Debug("Parameter 'id' = " + _eventInstanceId);
            }
            catch (Exception ex)
            {
                Log.Debug("Aanwezigheden.aspx -> no valid event instance id. " +
                          "Loading default page.",
                          ex);
            }
            FillEventList();
        }

        protected void lbEventInstance_SelectedIndexChanged(
            object sender,
            EventArgs e)
        {
            string selectedValue = lbEventInstance.SelectedValue;
            EventInstance eventInstance = null;
            // "-1" is the value of the placeholder item that FillEventList puts first. Choosing it
            // clears the details.
            if (selectedValue.Equals("-1"))
            {
                lblEventInstance.Text = "";
                return;
            }
            try
            {
                // A failure here is reported and logged but not rethrown. eventInstance stays
                // null, so the else branch clears the label.
                eventInstance = SVFasadeImpl.GetEventInstance(
                    int.Parse(selectedValue));
            }
            catch (Exception ex)
            {
                lblError.Text = "Er is een fout opgetreden bij het ophalen "
                                + "van de activiteit.  Gelieve de beheerder te "
                                + "contacteren als deze fout opnieuw voorkomt.";
                lblError.Visible = true;
                Log.Error(
                    "Aanwezigheden.aspx -> Could not get EventInstance. id: " +
                    selectedValue,
                    ex);
            }
            if (eventInstance != null)
            {
                // Title, colour and category are HTML-encoded because the Label writes Text as raw
                // markup. Dates use the fixed dd/MM/yyyy HH:mm pattern, unlike the
                // culture-dependent short formats FillEventList uses for the same label.
                lblEventInstance.Text = string.Format(
                    "<b>{0}</b> ({1} - {2}) <span style=\"color: {3};\">{4}</span>", Server.HtmlEncode(eventInstance.Event.Title), eventInstance.StartDate.ToString("dd/MM/yyyy HH:mm"), eventInstance.EndDate.ToString("dd/MM/yyyy HH:mm"), Server.HtmlEncode(eventInstance.Event.Category.Color), Server.HtmlEncode(eventInstance.Event.Category.Name));
            }
            else
            {
                lblEventInstance.Text = "";
            }
        }

        protected void mnuToolbar_MenuItemClick(object sender,
                                                MenuEventArgs e)
        {
            // The admin role is checked again from the session on the click itself, not only by
            // hiding the toolbar.
            var user = (User)Session["user"];
            if (user != null && user.IsAdmin)
            {
                if (!e.Item.Value.Equals("Save"))
                {
                    return;
                }

                // An empty grid returns before any transaction is opened.
                if (gvPresences.Rows.Count <= 0)
                {
                    return;
                }
                // All row updates share this one transaction. It is committed once after the loop,
                // or rolled back by the outer catch.
                var tx = SVFasadeImpl.BeginTransaction();
                try
                {
                    for (var i = 0; i < gvPresences.Rows.Count; i++)
                    {
                        // Each row has its own catch. A failing row is logged and flagged, while
                        // the remaining rows are still saved and the transaction still commits.
                        try
                        {
                            Log.Debug(
                                "Aanwezigheden.aspx -> Saving Presence record. i = " +
                                i);
                            // Mono's GridView updates only the row in edit mode.
                            gvPresences.EditIndex = i;
                            // Passing false skips page validation. The update goes through the
                            // grid's bound data source using the row's posted values.
                            gvPresences.UpdateRow(i, false);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(
                                "Aanwezigheden.aspx -> Error saving record. i = "
                                +
                                i,
                                ex);
                            lblError.Visible = true;
                            lblError.Text =
                                @"Error! Sommige records zijn mogelijk niet opgeslagen.";
                        }
                    }
                    // Leaving edit mode returns the grid to display mode for the response.
                    gvPresences.EditIndex = -1;
                    tx.Commit();
                    // A row that failed keeps its warning.
                    if (!lblError.Visible)
                    {
                        lblError.Visible = true;
                        lblError.Text = "De wijzigingen zijn opgeslagen.";
                    }
                }
                catch (Exception ex)
                {
                    // Rollback is attempted only while the transaction is still open.
                    if (tx.IsActive)
                    {
                        tx.Rollback();
                    }
                    Log.Error(
                        "Aanwezigheden.aspx -> Error saving presences.",
                        ex);
                    lblError.Visible = true;
                    lblError.Text = @"Error! De gegevens werden niet opgeslagen.";
                }
            }
            else if (user != null)
            {
                // A signed-in non-admin who reaches this handler is logged, and nothing is saved.
                // Anonymous visitors never get here because Page_Load has already ended the
                // response.
                Log.Warn("Aanwezigheden.aspx -> Unauthorized save. user: " +
                         user.Name + ".");
            }
        }

        /// <summary>
        /// Rebuilds the list for the newly chosen season. Because _eventInstanceId is null on
        /// postbacks, the placeholder ends up selected.
        /// </summary>
        protected void masterPage_SeasonChanged(object sender, EventArgs e)
        {
            FillEventList();
        }

        #endregion

        #region Private Methods

        private void FillEventList()
        {
            // Clearing first stops repeated calls from duplicating items. The placeholder carries
            // "-1", which the selection handler treats as no choice.
            lbEventInstance.Items.Clear();
            lbEventInstance.Items.Add(
                new ListItem("-- Selecteer een activiteit --", "-1", true));

            try
            {
                var list =
                    SVFasadeImpl.GetEventInstancesList();
                // Item text is the short date plus the title. The value is the id in invariant
                // culture, so it compares with _eventInstanceId as a plain string.
                for (var i = 0; i < list.Count; i++)
                {
                    var eventInstance = list.ElementAt(i);
                    lbEventInstance.Items.Add(
                        new ListItem(
                            eventInstance.StartDate.ToShortDateString() + " - " +
                            eventInstance.Event.Title,
                            eventInstance.Id.ToString(
                                CultureInfo.InvariantCulture)));
                }
                if (_eventInstanceId != null)
                {
                    // Setting a value that no item carries throws. That lands in the catch below
                    // with the generic error, and the items already added stay in the list.
                    lbEventInstance.SelectedValue = _eventInstanceId;
                    var eventInstance = SVFasadeImpl.GetEventInstance(
                        int.Parse(_eventInstanceId));
                    lblEventInstance.Text = string
                        .Format(
                            "<b>{0}</b> ({1} {2} - {3} {4}) <span style=\"color: {5};\">{6}</span>",
                            Server.HtmlEncode(eventInstance.Event.Title),
                            eventInstance.StartDate.ToShortDateString(),
                            eventInstance.StartDate.ToShortTimeString(),
                            eventInstance.EndDate.ToShortDateString(),
                            eventInstance.EndDate.ToShortTimeString(),
                            Server.HtmlEncode(eventInstance.Event.Category.Color),
                            Server.HtmlEncode(eventInstance.Event.Category.Name)
                            );
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether loading the list or the preselected occurrence, ends up
                // here with one generic message.
                lblError.Visible = true;
                lblError.Text =
                    @"Er is een fout opgetreden bij het ophalen van de activiteiten.  Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                Log.Error(
                    "Aanwezigheden.aspx -> Could not build list of events.",
                    ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides Page.Master with a typed version so that OnSeasonChanged can be reached. The cast
        /// throws if the page runs under a different master type.
        /// </summary>
        public SiteMaster Master
        {
            get { return (SiteMaster)base.Master; }
        }

        #endregion
    }
}
