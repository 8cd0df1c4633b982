/*
 * Lists every event instance from GetEventInstancesList as a table for signed-in users. Page_Load
 * resets the error label and sends visitors without a session user to Default.aspx.
 * Page_LoadComplete then adds one row per instance with the presence count, summary, start and
 * end, and category name in its category colour. Each row's client-side onclick calls
 * showPresences with the instance id. The rows are built in code on every request.
 */
using System;
using System.Globalization;
using log4net;

namespace be.evtevik.SellaNex
{
    public partial class Activiteiten : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Activiteiten));

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";

            Database.Objects.User user = (Database.Objects.User)Session["user"];
            if (user == null) Response.Redirect("Default.aspx", true);
        }

        protected void Page_LoadComplete(object sender, EventArgs e)
        {
            try
            {
                //load event instances
                System.Collections.Generic.IList<Database.Objects.EventInstance> events = Database.SVFasadeImpl.GetEventInstancesList();
                // The index i also drives the alternating row styles: i = 0 gives
                // interactiveEvenRow and i = 1 gives interactiveOddRow.
                for (int i = 0; i < events.Count; i++) //foreach mag hier niet
                {
                    Database.Objects.EventInstance eventInstance = events[i];
                    System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
                    // The id is written as a bare number, so instance 42 produces
                    // "showPresences(42)".
                    row.Attributes.Add("onclick", "showPresences(" + eventInstance.Id + ")");
                    row.CssClass = ((i % 2) == 0 ? "interactiveEvenRow" : "interactiveOddRow");

                    // The stored PresenceCount is shown as-is and is not computed from the
                    // instance's Presences set.
                    System.Web.UI.WebControls.TableCell cellPresenceCount = new System.Web.UI.WebControls.TableCell {Text = eventInstance.PresenceCount.ToString(CultureInfo.InvariantCulture)};
                    System.Web.UI.WebControls.TableCell cellSummary = new System.Web.UI.WebControls.TableCell {Text = Server.HtmlEncode(eventInstance.Event.EventDetail.Summary)};
                    System.Web.UI.WebControls.TableCell cellStartDate = new System.Web.UI.WebControls.TableCell {Text = eventInstance.StartDate.ToString("dd/MM/yyyy HH:mm")};
                    System.Web.UI.WebControls.TableCell cellEndDate = new System.Web.UI.WebControls.TableCell {Text = eventInstance.EndDate.ToString("dd/MM/yyyy HH:mm")};
                    // ColorTranslator.FromHtml accepts forms such as "#RRGGBB" or a named colour.
                    // A value it cannot parse throws into the catch, and the rows added before
                    // that instance stay in the table.
                    System.Web.UI.WebControls.TableCell cellCategory = new System.Web.UI.WebControls.TableCell {Text = Server.HtmlEncode(eventInstance.Event.Category.Name), ForeColor = System.Drawing.ColorTranslator.FromHtml(eventInstance.Event.Category.Color)};

                    row.Cells.Add(cellPresenceCount);
                    row.Cells.Add(cellSummary);
                    row.Cells.Add(cellStartDate);
                    row.Cells.Add(cellEndDate);
                    row.Cells.Add(cellCategory);

                    tblActiviteiten.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                // The error label is shown over whatever rows were already added.
                lblError.Visible = true;
                lblError.Text = "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                Log.Error("Activiteiten.aspx -> Error getting members.", ex);
            }
        }
    }
}
