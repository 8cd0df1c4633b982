/*
 * Lets an admin record who attended one event instance. On the first request it reads an optional
 * numeric "id" from the request and fills a drop-down with the instances from
 * GetEventInstancesList, headed by a "-1" placeholder. If an id was given, that entry is
 * preselected and described in lblEventInstance. Choosing another entry rebuilds that description,
 * and a season change raised by the master page refills the list. The toolbar's Save walks every
 * grid row in one NHibernate transaction, and UpdateRow passes each row's values to the grid's
 * data source; visitors without a session user go to Default.aspx, and non-admins get a read-only
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using log4net;
using NHibernate;

namespace be.evtevik.SellaNex
{
    public partial class Aanwezigheden : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Aanwezigheden));
        /// <summary>
        /// Set only on a first request, and a new page object is built for every request, so on
        /// postbacks it is null and FillEventList then preselects nothing.
        /// </summary>
        private string _eventInstanceId = null;

        /// <summary>
        /// Gets this page's Master page
        /// </summary>
        public SiteMaster Master
        {
            // The cast throws InvalidCastException if the page runs under a master that is not a
            // SiteMaster, and OnSeasonChanged is only reachable through this typed property.
            get { return (SiteMaster)base.Master; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";

            Database.Objects.User user = (Database.Objects.User)Session["user"];
            // Redirect with endResponse true stops the request here, so the rest of Page_Load only
            // runs with a session user.
            if (user == null) Response.Redirect("Default.aspx", true);
            if (user == null || !user.Admin)
            {
                // These settings are reapplied on every request, postbacks included, so a
                // non-admin never gets the toolbar or editable grid rows.
                pnlToolbar.Visible = false;
                gvPresences.Enabled = false;
            }
            else
            {
                gvPresences.Enabled = true;
            }

            // Handlers do not survive between requests, so the subscription is repeated on each
            // load for the season-change postback to reach masterPage_SeasonChanged.
            Master.OnSeasonChanged += new EventHandler(masterPage_SeasonChanged);

            if (!IsPostBack)
            {
                try
                {
                    // Parsing and reformatting normalises the id to the invariant form used for
                    // the list item values, so "007" becomes "7". A missing or non-numeric id
                    // throws, the catch below logs it and the field stays null.
                    _eventInstanceId = int.Parse(Request.Params["id"]).ToString(CultureInfo.InvariantCulture);
                    Log.Debug("Parameter 'id' = " + _eventInstanceId);
                }
                catch (Exception ex)
                {
                    Log.Debug("Aanwezigheden.aspx -> no valid event instance id. Loading default page.", ex);
                }
                FillEventList();
            }
        }

        /// <summary>
        /// Runs on a postback when the drop-down selection changes. "-1" is the placeholder added
        /// by FillEventList; any other value is parsed and loaded, and a failed load shows the
        /// Dutch error and clears the label.
        /// </summary>
        protected void lbEventInstance_SelectedIndexChanged(object sender, EventArgs e)
        {
            string id = lbEventInstance.SelectedValue;
            Database.Objects.EventInstance eventInstance = null;
            if (id.Equals("-1"))
            {
                //Empty entry selected.
                lblEventInstance.Text = "";
            }
            else
            {
                try
                {
                    eventInstance = Database.SVFasadeImpl.GetEventInstance(int.Parse(id));
                }
                catch (Exception ex)
                {
                    lblError.Text = "Er is een fout opgetreden bij het ophalen van de activiteit.  Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                    lblError.Visible = true;
                    Log.Error("Aanwezigheden.aspx -> Could not get EventInstance. id: " + id, ex);
                }

                // The label renders raw HTML, so the summary, category colour and category name
                // are HtmlEncoded before being placed in bold text and a coloured span. Dates use
                // the fixed day/month/year hours:minutes pattern.
                if (eventInstance != null)
                    lblEventInstance.Text = "<b>" + Server.HtmlEncode(eventInstance.Event.EventDetail.Summary) + "</b> (" + eventInstance.StartDate.ToString("dd/MM/yyyy HH:mm") + " - " + eventInstance.EndDate.ToString("dd/MM/yyyy HH:mm") + ") <span style=\"color: " + Server.HtmlEncode(eventInstance.Event.Category.Color) + ";\">" + Server.HtmlEncode(eventInstance.Event.Category.Name) + "</span>";
                else
                    lblEventInstance.Text = "";
            }
        }

        /// <summary>
        /// The admin check is repeated because a postback can arrive whatever the rendered UI
        /// allowed; only the "Save" item acts, and only when the grid has rows.
        /// </summary>
        protected void mnuToolbar_MenuItemClick(object sender, MenuEventArgs e)
        {
            Database.Objects.User user = (Database.Objects.User)Session["user"];
            if (user != null && user.Admin)
            {
                if (e.Item.Value.Equals("Save") && gvPresences.Rows.Count > 0)
                {
                    //Save in a transaction
                    ITransaction trx = Database.SVFasadeImpl.BeginTransaction();
                    // A failure outside the per-row catch, such as in Commit, lands in the outer
                    // catch, which rolls back and reports that nothing was saved.
                    try
                    {
                        // A failing row is logged and flagged but the loop continues, so the other
                        // rows are still saved and the transaction is still committed.
                        for (int i = 0; i < gvPresences.Rows.Count; i++)
                        {
                            try
                            {
                                Log.Debug("Aanwezigheden.aspx -> Saving Presence record. i = " + i);
                                // Mono's GridView updates only the row in edit mode.
                                gvPresences.EditIndex = i;
                                // The false argument skips page validation for each row update.
                                gvPresences.UpdateRow(i, false);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Aanwezigheden.aspx -> Error saving record. i = " + i, ex);
                                lblError.Visible = true;
                                lblError.Text = "Error! Sommige records zijn mogelijk niet opgeslagen.";
                            }
                        }
                        // Clears edit mode so the grid does not render its last row as being
                        // edited.
                        gvPresences.EditIndex = -1;
                        trx.Commit();
                        // A row that failed keeps its warning.
                        if (!lblError.Visible)
                        {
                            lblError.Visible = true;
                            lblError.Text = "De wijzigingen zijn opgeslagen.";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rollback is attempted only while the transaction is still active.
                        if (trx.IsActive) trx.Rollback();
                        Log.Error("Aanwezigheden.aspx -> Error saving presences.", ex);
                        lblError.Visible = true;
                        lblError.Text = "Error! De gegevens werden niet opgeslagen.";
                    }
                }
            }
            else
            {
                // Only a logged-in non-admin is logged here.
                if (user != null) Log.Warn("Aanwezigheden.aspx -> Unauthorized save. user: " + user.Name + ".");
            }
        }

        protected void masterPage_SeasonChanged(object sender, EventArgs e)
        {
            FillEventList();
        }

        /// <summary>
        /// Rebuilds the drop-down from scratch each time, so calling it again after a season change
        /// leaves no stale entries.
        /// </summary>
        private void FillEventList()
        {
            lbEventInstance.Items.Clear();
            // The "-1" value is what lbEventInstance_SelectedIndexChanged treats as no selection.
            ListItem item = new ListItem("-- Selecteer een activiteit --", "-1", true);
            lbEventInstance.Items.Add(item);

            try
            {
                //load event instances of this season
                IList<Database.Objects.EventInstance> instances = Database.SVFasadeImpl.GetEventInstancesList();

                // Each item shows the start date in the server culture's short date form plus the
                // summary, and carries the id in invariant form.
                for (int i = 0; i < instances.Count; i++)
                {
                    Database.Objects.EventInstance instance = instances.ElementAt(i);

                    //date time of occurence + summary of event
                    ListItem listItem = new ListItem(instance.StartDate.ToShortDateString() + " - " + instance.Event.EventDetail.Summary, instance.Id.ToString(CultureInfo.InvariantCulture));
                    lbEventInstance.Items.Add(listItem);
                }

                //If an event was selected from the page loaded from a link, select that event.
                if (_eventInstanceId != null)
                {
                    // If the id is not among the loaded instances, setting SelectedValue throws
                    // and the catch below shows the list error. The description built next uses
                    // culture-dependent short date and time strings, unlike the fixed pattern in
                    // the selection handler.
                    lbEventInstance.SelectedValue = _eventInstanceId;
                    Database.Objects.EventInstance eventInstance = Database.SVFasadeImpl.GetEventInstance(int.Parse(_eventInstanceId));
                    lblEventInstance.Text = "<b>" + Server.HtmlEncode(eventInstance.Event.EventDetail.Summary) + "</b> (" + eventInstance.StartDate.ToShortDateString() + " " + eventInstance.StartDate.ToShortTimeString() + " - " + eventInstance.EndDate.ToShortDateString() + " " + eventInstance.EndDate.ToShortTimeString() + ") <span style=\"color: " + Server.HtmlEncode(eventInstance.Event.Category.Color) + ";\">" + Server.HtmlEncode(eventInstance.Event.Category.Name) + "</span>";
                }
            }
            catch (Exception ex)
            {
                lblError.Text = "Er is een fout opgetreden bij het ophalen van de activiteiten.  Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                lblError.Visible = true;
                Log.Error("Aanwezigheden.aspx -> Could not build list of events.", ex);
            }
        }
    }
}
