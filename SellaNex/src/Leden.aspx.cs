/*
 * Members page, open only to a visitor with a User in the session, that builds an HTML table of
 * all members with their presence count for the current season. Page_Load redirects anonymous
 * visitors to Default.aspx and shows the toolbar only to admins. Page_LoadComplete then creates
 * the header and one row per member from SVFasadeImpl.GetMembersList and GetPresenceCount. Admins
 * get two extra columns, account number and family insurance, in both the header and the rows. A
 * row that fails to build is logged and skipped, and the number of skipped rows is reported in
 * lblError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using be.evtevik.SellaNex.Database;
using be.evtevik.SellaNex.Database.Objects;
using log4net;

namespace be.evtevik.SellaNex
{
    public partial class Leden : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Leden));

        private User _user;

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";
            // The User that the login page put in the session; kept in _user for
            // Page_LoadComplete, which runs later in the same request.
            _user = (User)Session["user"];
            if (_user == null)
            {
                // With endResponse false the page lifecycle keeps running after the redirect, so
                // this return and the null check in Page_LoadComplete stop the rest of the work.
                Response.Redirect("Default.aspx", false);
                return;
            }

            pnlToolbar.Visible = _user.Admin;
        }

        /// <summary>
        /// LoadComplete runs after Page_Load and after any postback event handlers, so the table
        /// reflects the data as it stands at that point; the rows are added in code and are rebuilt
        /// on every request.
        /// </summary>
        protected void Page_LoadComplete(object sender, EventArgs e)
        {
            if (_user == null)
                return;

            TableHeaderRow tblHead = new TableHeaderRow();
            tblHead.CssClass = "tableHeader";
            TableHeaderCell tCellH1 = new TableHeaderCell();
            TableHeaderCell tCellH2 = new TableHeaderCell();
            TableHeaderCell tCellH3 = new TableHeaderCell();
            TableHeaderCell tCellH4 = new TableHeaderCell();
            TableHeaderCell tCellH5 = new TableHeaderCell();
            TableHeaderCell tCellH6 = new TableHeaderCell();
            TableHeaderCell tCellH7 = new TableHeaderCell();
            TableHeaderCell tCellH8 = new TableHeaderCell();
            TableHeaderCell tCellH9 = new TableHeaderCell();
            TableHeaderCell tCellH10 = new TableHeaderCell();
            TableHeaderCell tCellH11 = new TableHeaderCell();
            TableHeaderCell tCellH12 = new TableHeaderCell();
            TableHeaderCell tCellH13 = new TableHeaderCell();

            tCellH1.Text = "Aanwz.";
            tblHead.Controls.Add(tCellH1);
            tCellH2.Text = "VWB nummer";
            tblHead.Controls.Add(tCellH2);
            tCellH3.Text = "Naam";
            tblHead.Controls.Add(tCellH3);
            tCellH4.Text = "Geboortedatum";
            tblHead.Controls.Add(tCellH4);
            tCellH5.Text = "Email";
            tblHead.Controls.Add(tCellH5);
            tCellH6.Text = "Straat";
            tblHead.Controls.Add(tCellH6);
            tCellH7.Text = "Postcode";
            tblHead.Controls.Add(tCellH7);
            tCellH8.Text = "Gemeente";
            tblHead.Controls.Add(tCellH8);
            tCellH9.Text = "Telefoon";
            tblHead.Controls.Add(tCellH9);
            tCellH10.Text = "GSM";
            tblHead.Controls.Add(tCellH10);
            tCellH11.Text = "Telefoon werk";
            tblHead.Controls.Add(tCellH11);
            // Admin-only columns: the row loop adds tCell11 and tCell12 under the same condition,
            // so every row has as many cells as the header, 11 for other users and 13 for admins.
            if (_user.Admin)
            {
                tCellH12.Text = "Rekening nummer";
                tblHead.Controls.Add(tCellH12);
                tCellH13.Text = "Familiale";
                tblHead.Controls.Add(tCellH13);
            }

            // Add row to the table.
            tblLeden.Controls.Add(tblHead);
            Log.Debug("Leden.aspx -> header created.");

            try
            {
                IList<Member> members = SVFasadeImpl.GetMembersList();
                IList<PresenceCount> presenceList = SVFasadeImpl.GetPresenceCount();
                // Counts members whose row threw while being built; such rows never reach the
                // table, because adding the row is the last step of the try.
                int skippedRec = 0;
                for (int i = 0; i < members.Count; i++)
                {
                    try
                    {
                        Member member = members[i];
                        TableRow tblR = new TableRow();
                        tblR.ID = "lid" + member.MemberId;

                        // First throws when presenceList has no entry for this member, for example
                        // when no count row exists for the member in the current season; the catch
                        // below then skips that member.
                        TableCell tCell0 = new TableCell(){Text = presenceList.First(pc=>pc.MemberId==member.MemberId).Count.ToString(CultureInfo.InvariantCulture)};
                        // Member data is HtmlEncoded because a cell's Text is rendered as raw
                        // HTML; the count and the birth date come from numbers and dates through
                        // ToString.
                        TableCell tCell1 = new TableCell(){Text = Server.HtmlEncode(member.VWBNumber)};
                        TableCell tCell2 = new TableCell(){Text = Server.HtmlEncode(member.Name)};
                        // In a custom format the / is replaced by the current culture's date
                        // separator: 5 March 1990 gives 05/03/1990 under a culture with a slash
                        // and 05-03-1990 under one with a dash.
                        TableCell tCell3 = new TableCell(){Text = member.BirthDate.ToString("dd/MM/yyyy")};
                        TableCell tCell4 = new TableCell(){Text = Server.HtmlEncode(member.Email)};
                        TableCell tCell5 = new TableCell(){Text = Server.HtmlEncode(member.Street)};
                        TableCell tCell6 = new TableCell(){Text = Server.HtmlEncode(member.PostalCode)};
                        TableCell tCell7 = new TableCell(){Text = Server.HtmlEncode(member.City)};
                        TableCell tCell8 = new TableCell(){Text = Server.HtmlEncode(member.HomePhone)};
                        TableCell tCell9 = new TableCell(){Text = Server.HtmlEncode(member.Gsm)};
                        TableCell tCell10 = new TableCell(){Text = Server.HtmlEncode(member.WorkPhone)};
                        TableCell tCell11 = new TableCell(){Text = Server.HtmlEncode(member.AccountNumber)};
                        TableCell tCell12 = new TableCell(){Text = Server.HtmlEncode(member.FamilyInsurance)};

                        // The style alternates by list position: i = 0 gives interactiveEvenRow
                        // and i = 1 gives interactiveOddRow. Skipped rows still use up an index,
                        // so two shown rows of the same class can end up next to each other.
                        tblR.CssClass = (i % 2 == 0) ? "interactiveEvenRow" : "interactiveOddRow";
                        tblR.Controls.Add(tCell0);
                        tblR.Controls.Add(tCell1);
                        tblR.Controls.Add(tCell2);
                        tblR.Controls.Add(tCell3);
                        tblR.Controls.Add(tCell4);
                        tblR.Controls.Add(tCell5);
                        tblR.Controls.Add(tCell6);
                        tblR.Controls.Add(tCell7);
                        tblR.Controls.Add(tCell8);
                        tblR.Controls.Add(tCell9);
                        tblR.Controls.Add(tCell10);
                        if (_user.Admin)
                        {
                            tblR.Controls.Add(tCell11);
                            tblR.Controls.Add(tCell12);
                        }
                        // Clicking the row calls the client-side function showDetail with the
                        // member id, e.g. showDetail(42) for the row with ID lid42.
                        tblR.Attributes.Add("onclick", "showDetail(" + member.MemberId + ")");

                        // Add row to the table.
                        tblLeden.Controls.Add(tblR);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Leden.aspx -> error creating record for member: " + members[i].MemberId, ex);
                        skippedRec++;
                        continue;
                    }
                }
                Log.Debug("Leden.aspx -> records created.");
                
                // Rows that did build are still shown; the label only adds how many were left out.
                if (skippedRec > 0)
                {
                    lblError.Visible = true;
                    lblError.Text = skippedRec + "records overgeslagen door een fout tijdens de verwerking.";
                    Log.Warn("Leden.aspx -> " + skippedRec + "recordsskipped due to errors.");
                }
            }
            catch(Exception ex)
            {
                // Reached when loading the members or the counts fails; the header row has already
                // been added, so the page shows an empty table with the generic error.
                lblError.Visible = true;
                lblError.Text = "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                Log.Error("leden.aspx -> Error getting members.",ex);
            }
        }
    }
}
