/*
 * Builds the members table for signed-in users, adding account number and insurance columns only
 * for administrators. Page_Load checks the session and stores the user in _user. Page_LoadComplete
 * then builds a header row and one clickable row per member on every request. Each row's first
 * column shows that member's presence count, matched by member id from a separate facade list. A
 * row that fails to build is logged, counted and skipped, while a failed query leaves only the
 * header and an error message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI.WebControls;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Leden : System.Web.UI.Page
    {
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(typeof(Leden));

        /// <summary>
        /// Set in Page_Load and null for anonymous visitors. Page_LoadComplete uses it both to skip
        /// building and to decide on the admin-only columns.
        /// </summary>
        private User _user;

        protected Label lblError;
        protected Panel pnlToolbar;
        protected Menu mnuToolbar;
        protected Table tblLeden;

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";
            _user = (User)Session["user"];
            if (_user == null)
            {
                // The response is not ended here, so the page cycle continues and
                // Page_LoadComplete returns early on the null _user.
                Response.Redirect("Default.aspx", false);
                return;
            }
            // Only administrators see the toolbar.
            pnlToolbar.Visible = _user.IsAdmin;
        }

        protected void Page_LoadComplete(object sender, EventArgs e)
        {
            if (_user == null)
            {
                return;
            }

            // The header is built first and added even if the data queries below fail. Eleven
            // columns are common and admins get two more, giving thirteen, which must stay in step
            // with the cells attached to each row.
            var tableHeaderRow = new TableHeaderRow();
            tableHeaderRow.CssClass = "tableHeader";

            var tableHeaderCell = new TableHeaderCell();
            tableHeaderCell.Text = "Aanwz.";
            tableHeaderRow.Controls.Add(tableHeaderCell);

            var tableHeaderCell2 = new TableHeaderCell();
            tableHeaderCell2.Text = "VWB nummer";
            tableHeaderRow.Controls.Add(tableHeaderCell2);

            var tableHeaderCell3 = new TableHeaderCell();
            tableHeaderCell3.Text = "Naam";
            tableHeaderRow.Controls.Add(tableHeaderCell3);

            var tableHeaderCell4 = new TableHeaderCell();
            tableHeaderCell4.Text = "Geboortedatum";
            tableHeaderRow.Controls.Add(tableHeaderCell4);

            var tableHeaderCell5 = new TableHeaderCell();
            tableHeaderCell5.Text = "Email";
            tableHeaderRow.Controls.Add(tableHeaderCell5);

            var tableHeaderCell6 = new TableHeaderCell();
            tableHeaderCell6.Text = "Straat";
            tableHeaderRow.Controls.Add(tableHeaderCell6);

            var tableHeaderCell7 = new TableHeaderCell();
            tableHeaderCell7.Text = "Postcode";
            tableHeaderRow.Controls.Add(tableHeaderCell7);

            var tableHeaderCell8 = new TableHeaderCell();
            tableHeaderCell8.Text = "Gemeente";
            tableHeaderRow.Controls.Add(tableHeaderCell8);

            var tableHeaderCell9 = new TableHeaderCell();
            tableHeaderCell9.Text = "Telefoon";
            tableHeaderRow.Controls.Add(tableHeaderCell9);

            var tableHeaderCell10 = new TableHeaderCell();
            tableHeaderCell10.Text = "GSM";
            tableHeaderRow.Controls.Add(tableHeaderCell10);

            var tableHeaderCell11 = new TableHeaderCell();
            tableHeaderCell11.Text = "Telefoon werk";
            tableHeaderRow.Controls.Add(tableHeaderCell11);

            if (_user.IsAdmin)
            {
                var tableHeaderCell12 = new TableHeaderCell();
                tableHeaderCell12.Text = "Rekening nummer";
                tableHeaderRow.Controls.Add(tableHeaderCell12);

                var tableHeaderCell13 = new TableHeaderCell();
                tableHeaderCell13.Text = "Familiale";
                tableHeaderRow.Controls.Add(tableHeaderCell13);
            }

            tblLeden.Controls.Add(tableHeaderRow);
            Log.Debug("Leden.aspx -> header created.");

            try
            {
                // Members and presence counts come from two separate queries and are joined in
                // memory by member id.
                IList<Member> membersList =
                    SVFasadeImpl.GetMembersList();
                IList<PresenceCount> memberPresenceCountList =
                    SVFasadeImpl.GetPresenceCount();
                // Counts the rows skipped because building them threw.
                var errorCount = 0;
                for (var i = 0; i < membersList.Count; i++)
                {
                    Member member = membersList[i];
                    try
                    {
                        // The row ID embeds the member id, so member 12 gives "lid12".
                        var tableRow = new TableRow
                        {
                            ID =
                            "lid" +
                            member.Id
                        };

                        // First throws when no count entry has this member's id. That lands in the
                        // per-row catch, so such a member is skipped and added to errorCount.
                        var tableCell = new TableCell()
                        {
                          Text =
                            (
                                memberPresenceCountList.First(
                                    pc =>
                                        pc.MemberId == member.Id)
                                    .Count
                            ).ToString(CultureInfo.InvariantCulture)
                        };
                        var tableCell2 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.VWBNumber)
                        };
                        var tableCell3 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Name)
                        };
                        // The birth date uses the fixed dd/MM/yyyy pattern regardless of culture.
                        // The text fields are HTML-encoded because cell Text is written as raw
                        // markup.
                        var tableCell4 = new TableCell()
                        {
                            Text =
                                member.BirthDate.ToString(
                                    "dd/MM/yyyy")
                        };
                        var tableCell5 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Email)
                        };
                        var tableCell6 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Street)
                        };
                        var tableCell7 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.PostalCode)
                        };
                        var tableCell8 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.City)
                        };
                        var tableCell9 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Phone)
                        };
                        var tableCell10 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Gsm)
                        };
                        var tableCell11 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.WorkPhone)
                        };
                        // The account and insurance cells are built for everyone but attached only
                        // for admins below.
                        var tableCell12 = new TableCell()
                        {
                            Text =
                                Server.HtmlEncode(member.AccountNumber)
                        };
                        var tableCell13 = new TableCell()
                        {
                            Text = Server.HtmlEncode(member.Insurance)
                        };

                        // Parity follows the position in the full member list, skipped members
                        // included.
                        tableRow.CssClass =
                            i%2 ==
                            0
                                ? "interactiveEvenRow"
                                : "interactiveOddRow";

                        tableRow.Controls.Add(tableCell);
                        tableRow.Controls.Add(tableCell2);
                        tableRow.Controls.Add(tableCell3);
                        tableRow.Controls.Add(tableCell4);
                        tableRow.Controls.Add(tableCell5);
                        tableRow.Controls.Add(tableCell6);
                        tableRow.Controls.Add(tableCell7);
                        tableRow.Controls.Add(tableCell8);
                        tableRow.Controls.Add(tableCell9);
                        tableRow.Controls.Add(tableCell10);
                        tableRow.Controls.Add(tableCell11);
                        if (_user.IsAdmin)
                        {
                            tableRow.Controls.Add(tableCell12);
                            tableRow.Controls.Add(tableCell13);
                        }
                        // Clicking a row calls the client-side function showDetail with the member
                        // id.
                        tableRow.Attributes.Add("onclick",
                                                "showDetail(" + member.Id + ")");
                        // A row is added to the table only after all its cells are built, so a
                        // failure leaves no partial row.
                        tblLeden.Controls.Add(tableRow);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(
                            "Leden.aspx -> error creating record for member: " +
                            member.Id,
                            ex);
                        errorCount++;
                    }
                }
                Log.Debug("Leden.aspx -> records created.");
                // Skipped rows are reported once, after the loop, with their count.
                if (errorCount > 0)
                {
                    lblError.Visible = true;
                    lblError.Text = "" + errorCount +
                                    "records overgeslagen door een fout tijdens de verwerking.";
                    Log.Warn("Leden.aspx -> " +
                             errorCount +
                             "recordsskipped due to errors.");
                }
            }
            catch (Exception ex)
            {
                // A failure in either query ends up here, after the header row is already in the
                // table.
                lblError.Visible = true;
                lblError.Text =
                    "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                Log.Error("leden.aspx -> Error getting members.", ex);
            }
        }
    }
}
