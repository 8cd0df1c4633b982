/*
 * Lists every activity occurrence returned by the facade as an HTML table, one clickable row per
 * occurrence, for any signed-in user. Page_Load only checks the session. The rows are built in
 * Page_LoadComplete on every request, postbacks included, because dynamically added table rows are
 * not kept between requests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Web.UI.WebControls;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Activiteiten : System.Web.UI.Page
    {
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(typeof(Activiteiten));

        protected Label lblHeading;
        protected Label lblError;
        protected Table tblActiviteiten;

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";
            if (Session["user"] == null)
            {
                // Passing false does not end the response, so the rest of the page cycle still
                // runs. Page_LoadComplete therefore checks the session again before querying
                // anything.
                Response.Redirect("Default.aspx", false);
            }
        }

        protected void Page_LoadComplete(object sender, EventArgs e)
        {
            if (Session["user"] == null)
            {
                return;
            }
            try
            {
                IList<EventInstance> eisList =
                    SVFasadeImpl.GetEventInstancesList();
                for (var i = 0; i < eisList.Count; i++)
                {
                    EventInstance eventInstance = eisList[i];
                    var tableRow = new TableRow();
                    // Clicking a row calls the client-side function showPresences with the
                    // occurrence id.
                    tableRow.Attributes.Add(
                        "onclick",
                        "showPresences(" + eventInstance.Id + ")");
                    // Classes alternate by list position: index 0 gets interactiveEvenRow, index 1
                    // gets interactiveOddRow, and so on.
                    tableRow.CssClass = i % 2 == 0
                                            ? "interactiveEvenRow"
                                            : "interactiveOddRow";

                    // Column order is presence count, title, start, end and category. The page
                    // markup's header, if any, has to follow this order.
                    var tableCell = new TableCell
                    {
                        Text =
                            eventInstance.PresenceCount.ToString(
                            CultureInfo.InvariantCulture)
                    };
                    var tableCell2 = new TableCell
                    {
                        Text = Server.HtmlEncode(eventInstance.Event.Title)
                    };
                    var tableCell3 = new TableCell
                    {
                        Text =
                            eventInstance.StartDate.ToString(
                                "dd/MM/yyyy HH:mm")
                    };
                    var tableCell4 = new TableCell
                    {
                        Text =
                            eventInstance.EndDate.ToString("dd/MM/yyyy HH:mm")
                    };
                    // ColorTranslator.FromHtml accepts forms such as "#RRGGBB" or colour names. A
                    // value it cannot parse throws, which stops the loop in the catch below and
                    // leaves the rows added so far in the table.
                    var tableCell5 = new TableCell
                    {
                        Text = Server.HtmlEncode(eventInstance.Event.Category.Name),
                        ForeColor =
                            ColorTranslator.FromHtml(
                                eventInstance.Event.Category.Color)
                    };
                    tableRow.Cells.Add(tableCell);
                    tableRow.Cells.Add(tableCell2);
                    tableRow.Cells.Add(tableCell3);
                    tableRow.Cells.Add(tableCell4);
                    tableRow.Cells.Add(tableCell5);
                    tblActiviteiten.Rows.Add(tableRow);
                }
            }
            catch (Exception ex)
            {
                // One generic message covers both a failed query and a failure while building a
                // row.
                lblError.Visible = true;
                lblError.Text =
                    "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                Log.Error("Activiteiten.aspx -> Error getting members.", ex);
            }
        }
    }
}
