/*
 * Shows one member's details for adding, editing or read-only viewing, chosen by the mode and id
 * query parameters and by whether the session user is an admin, and lists that member's presences
 * in a table. Page_Load fills the form only on the first request. On later postbacks the toolbar
 * saves through the facade inside a transaction, the delete link removes the member, and a season
 * change on the master page rebuilds the presence table. All three handlers read the member id
 * back from lblMemberId, and an empty label means a new member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;
using NHibernate;
using log4net;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public partial class LidDetail : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LidDetail));
        /// <summary>
        /// Parsed from the id query parameter only on the first request; it stays 0 when the
        /// parameter is missing or not a number, which sends an edit request to the error branch.
        /// </summary>
        private int _memberId;
        /// <summary>
        /// Query parameter read only on the first request: null or "new" adds a member, "edit" with
        /// a positive id edits one, and anything else shows an error.
        /// </summary>
        private string _mode;
        /// <summary>
        /// Set on every request before the postback return, so the toolbar and delete handlers,
        /// which run after Page_Load, can check IsAdmin.
        /// </summary>
        private db.Model.User _user;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Clearing the label first means an error shows only on the request that produced it.
            lblError.Visible = false;
            lblError.Text = "";

            _user = (db.Model.User)Session["user"];

            // MasterPage event handling.
            this.Master.OnSeasonChanged += new EventHandler(this.masterPage_SeasonChanged);

            // If no session -> back to default.aspx
            if (_user == null)
            {
                // Passing false lets the request end without aborting the thread, and the return
                // keeps the rest of the method from running.
                Response.Redirect("Default.aspx", false);
                return;
            }

            // No postback handling.
            if (IsPostBack)
            {
                // On postbacks the text boxes keep the values the user posted, and reloading them
                // here would overwrite those edits before the save handler reads them.
                return;
            }

            // Get member id from querystring.
            _mode = Request.Params["mode"];
            try
            {
                // A missing or non-numeric id throws and is only logged, leaving _memberId at 0.
                _memberId = int.Parse(Request.Params["id"]);
            }
            catch (Exception ex)
            {
                Log.Debug("LidDetail.aspx -> no valid member id.", ex);
            }

            // New member.
            if (_mode == null || _mode.Equals("new"))
            {
                lblHeading.Text = "Nieuw lid.";
                // A new member has nothing to delete yet.
                mnuToolbar.Items.Remove(mnuToolbar.FindItem("Delete"));
                // Only admins get editable fields; anyone else is logged and sent back to
                // leden.aspx.
                if (_user.IsAdmin)
                {
                    txtName.Enabled = true;
                    txtStreet.Enabled = true;
                    txtPostalcode.Enabled = true;
                    txtCity.Enabled = true;
                    txtHomePhone.Enabled = true;
                    txtGsm.Enabled = true;
                    txtWorkPhone.Enabled = true;
                    txtEmail.Enabled = true;
                    txtAccount.Enabled = true;
                    txtFamilyInsurance.Enabled = true;
                    txtVWBNumber.Enabled = true;
                    txtBirthDate.Enabled = true;
                }
                else
                {
                    // Can't be. Only admins can go to this page. 
                    Log.Warn("LidDetail.aspx -> Unauthorized access. User: " + _user.Id + " - " + _user.Name);
                    Response.Redirect("leden.aspx", false);
                    return;
                }
            }
            // Edit member.
            else if (_mode.Equals("edit") && _memberId > 0)
            {
                lblHeading.Text = "Wijzig lid.";

                if (_user.IsAdmin)
                {
                    txtName.Enabled = true;
                    txtStreet.Enabled = true;
                    txtPostalcode.Enabled = true;
                    txtCity.Enabled = true;
                    txtHomePhone.Enabled = true;
                    txtGsm.Enabled = true;
                    txtWorkPhone.Enabled = true;
                    txtEmail.Enabled = true;
                    txtAccount.Enabled = true;
                    txtFamilyInsurance.Enabled = true;
                    txtVWBNumber.Enabled = true;
                    txtBirthDate.Enabled = true;
                } 
                else 
                {
                    // Non-admins get a read-only view with no Save or Delete in the toolbar, and
                    // the account and insurance numbers are shown in password mode.
                    mnuToolbar.Items.Remove(mnuToolbar.FindItem("Save"));
                    mnuToolbar.Items.Remove(mnuToolbar.FindItem("Delete"));
                    
                    txtAccount.TextMode = TextBoxMode.Password;
                    txtFamilyInsurance.TextMode = TextBoxMode.Password;
                }

                try
                {
                    // Any failure while loading is caught below and shown as a not-found message,
                    // and the presence table is then not built.
                    Member member = SVFasadeImpl.GetMember(_memberId);
                    // The save, delete and season-change handlers read this id back on later
                    // postbacks to know which member is shown.
                    lblMemberId.Text = member.Id.ToString(CultureInfo.InvariantCulture);
                    txtName.Text = member.Name;
                    txtStreet.Text = member.Street;
                    txtPostalcode.Text = member.PostalCode;
                    txtCity.Text = member.City;
                    txtHomePhone.Text = member.Phone;
                    txtGsm.Text = member.Gsm;
                    txtWorkPhone.Text = member.WorkPhone;
                    txtEmail.Text = member.Email;
                    txtAccount.Text = member.AccountNumber;
                    txtFamilyInsurance.Text = member.Insurance;
                    txtVWBNumber.Text = member.VWBNumber;
                    // Written in the same dd/MM/yyyy form that the save handler parses back.
                    txtBirthDate.Text = member.BirthDate.ToString("dd/MM/yyyy");

                    BuildPresencesList(member);
                }
                catch (Exception ex)
                {
                    Log.Error("LidDetail.aspx -> Could not find member. id: " + _memberId, ex);
                    lblError.Visible = true;
                    lblError.Text = "Lid kan niet gevonden worden. ID incorrect?";
                }
            }
            else
            {
                // Reached for an unknown mode, or for mode=edit without a positive id, for example
                // id=abc.
                lblHeading.Text = "Lid wijzigen/toevoegen.";
                Log.Error("LidDetail.aspx -> Unknow 'mode' parameter or no 'member id' parameter.");
                lblError.Visible = true;
                lblError.Text = "Fout tijdens het laden van de pagina. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
            }

        }

        /// <summary>
        /// Only the Save item does work here; any other item, such as Delete, leaves error empty
        /// and falls through to the redirect at the end.
        /// </summary>
        protected void mnuToolbar_MenuItemClick(object sender, MenuEventArgs e)
        {
            Member member = null;
            string error = "";

            // Only admins save members.
            if (_user == null || !_user.IsAdmin)
            {
                Log.Warn("LidDetail.aspx -> Unauthorized save.");
                // Returns silently, so a non-admin stays on the page with no message.
                return;
            }

            // Save menu item clicked.
            if (e.Item.Value.Equals("Save"))
            {
                // Basic validation
                if (error.Equals("") && txtName.Text.Trim().Equals(""))
                {
                    error = "Gelieve een naam op te geven.";
                }

                if (error.Equals("") && txtEmail.Text.Trim().Equals(""))
                {
                    error = "Gelieve een email adres op te geven.";
                }

                // Each check runs only while error is still empty, so only the first failing rule
                // is reported. The VWB number may be empty; otherwise it must be exactly eight
                // digits, so 12345678 passes and 1234567 fails.
                if (error.Equals("") && !txtVWBNumber.Text.Trim().Equals("") && !Regex.IsMatch(txtVWBNumber.Text.Trim(), @"^[0-9]{8}$"))
                {
                    error = "Ongeldig VWB-nummer.";
                }

                if (error.Equals("") && !txtBirthDate.Text.Trim().Equals(""))
                {
                    // The pattern checks only the shape (day 01-31, month 01-12, year 19xx or
                    // 20xx, separated by -, space, / or .) and is not anchored at the end;
                    // ParseExact then rejects impossible dates such as 31/02/2000 and text that
                    // does not fit dd/MM/yyyy.
                    if (!Regex.IsMatch(txtBirthDate.Text.Trim(), @"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d"))
                    {
                        error = "Ongeldige geboortedatum.";
                    }
                    else
                    {
                        try
                        {
                            DateTime.ParseExact(txtBirthDate.Text.Trim(), "dd/MM/yyyy", null);
                        }
                        catch (Exception ex)
                        {
                            Log.Info("LidDetail -> Invalid date: " + txtBirthDate.Text + ".", ex);
                            error = "Ongeldige geboortedatum. Gelieve het volgende formaat te gebruiken DD/MM/YYYY.";
                        }
                    }
                }

                // No error.
                if(error.Equals(""))
                {
                    // An empty lblMemberId means the page was opened in new mode, so a fresh
                    // Member is built; otherwise the stored member is loaded and its fields are
                    // overwritten.
                    if (lblMemberId.Text.Trim().Equals(""))
                    {
                        member = new Member();
                    }
                    else
                    {
                        try
                        {
                            member = SVFasadeImpl.GetMember(int.Parse(lblMemberId.Text.Trim()));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("LidDetail.aspx -> Could not find member. id: " + int.Parse(lblMemberId.Text.Trim()), ex);
                            error = "Kan het lid niet vinden.";
                        }
                    }

                    // Wel niet leeg en waarde lukt te parsen.
                    if (error.Equals("") && member != null)
                    {
                        member.Name = txtName.Text.Trim();
                        member.Email = txtEmail.Text.Trim();
                        member.Street = txtStreet.Text.Trim();
                        member.PostalCode = txtPostalcode.Text.Trim();
                        member.City = txtCity.Text.Trim();
                        member.Phone = txtHomePhone.Text.Trim();
                        member.Gsm = txtGsm.Text.Trim();
                        member.WorkPhone = txtWorkPhone.Text.Trim();
                        member.Email = txtEmail.Text.Trim();
                        member.AccountNumber = txtAccount.Text.Trim();
                        member.Insurance = txtFamilyInsurance.Text.Trim();
                        member.VWBNumber = txtVWBNumber.Text.Trim();
                        try
                        {
                            // An empty birth date passed validation but throws here; the exception
                            // is only logged, so BirthDate keeps whatever value the Member already
                            // had.
                            member.BirthDate = DateTime.ParseExact(txtBirthDate.Text.Trim(), "dd/MM/yyyy", null);
                        }
                        catch (Exception ex)
                        {
                            Log.Info("LidDetail -> Invalid date: " + txtBirthDate.Text + ".", ex);
                        }
                        // The same empty-id test as above decides between insert and update.
                        if (lblMemberId.Text.Trim().Equals(""))
                        {
                            using (ITransaction tx = SVFasadeImpl.GetTransaction())
                            {
                                try
                                {
                                    tx.Begin();
                                    SVFasadeImpl.InsertMember(member);
                                    tx.Commit();
                                }
                                catch (Exception ex)
                                {
                                    // Rolls back only while the transaction is still active, and
                                    // setting error keeps the user on the form instead of
                                    // redirecting.
                                    if (tx.IsActive)
                                    {
                                        tx.Rollback();
                                    }
                                    Log.Error("LidDetail.aspx -> Error inserting member.", ex);
                                    error = "Er is een fout opgetreden bij het opslaan van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                                }
                            }
                        }
                        else
                        {
                            // The id is set again from the label before UpdateMember, so the
                            // update targets the member shown on the first request.
                            member.Id = int.Parse(lblMemberId.Text.Trim());
                            using (ITransaction tx = SVFasadeImpl.GetTransaction())
                            {
                                try
                                {
                                    tx.Begin();
                                    SVFasadeImpl.UpdateMember(member);
                                    tx.Commit();
                                }
                                catch (Exception ex)
                                {
                                    if (tx.IsActive)
                                    {
                                        tx.Rollback();
                                    }
                                    Log.Error("LidDetail.aspx -> Error updating member.", ex);
                                    error = "Er is een fout opgetreden bij het opslaan van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                                }
                            }
                        }
                    }
                }
            }

            // Error ? -> show error on page.
            if (!error.Trim().Equals(""))
            {
                // On an error the form stays with the posted values; on success the browser goes
                // back to the member list.
                lblError.Text = error;
                lblError.Visible = true;
            }
            else
            {
                Response.Redirect("leden.aspx", false);
            }
        }

        /// <summary>
        /// Keeps the header row, drops all other rows, then adds one row per presence with the
        /// date, event title, category in its colour, and yes/no cells for present, clothes, helmet
        /// and stop. If loading fails, the heading keeps "(???)" and the table holds only the
        /// header.
        /// </summary>
        private void BuildPresencesList(Member member)
        {
            lblPresences.Text = "Aanwezigheden (???)";
            IList<Presence> presencelist = new List<Presence>();
            // The header has to be taken before Rows.Clear removes it, which needs the table to
            // have at least one row.
            TableRow headerrow = tblPresences.Rows[0];
            tblPresences.Rows.Clear();
            // Controls.Add: on Mono, Rows.Add skips a row that Rows.Clear() has just removed.
            tblPresences.Controls.Add(headerrow);
            try
            {
                presencelist = SVFasadeImpl.GetMemberPresenceList(member.Id);
                lblPresences.Text = "Aanwezigheden (" + presencelist.Count + ")";
            }
            catch (Exception ex)
            {
                Log.Error("LidDetail.aspx -> Could not get member presences. id: " + _memberId, ex);
                lblError.Visible = true;
                lblError.Text = "Aanwezigheden voor dit lid konden niet geladen worden. ID incorrect?";
            }

            // Row classes alternate starting at evenRow: index 0 is even, 1 is odd, 2 is even.
            for (int i = 0; i < presencelist.Count; i++)
            {
                Presence p = presencelist.ElementAt(i);
                TableRow row = new TableRow();
                TableCell cell1 = new TableCell() { Text = p.EventInstance.StartDate.ToLongDateString() };
                // Title and category name are HTML-encoded because a cell's Text is written out as
                // raw markup.
                TableCell cell2 = new TableCell() { Text = Server.HtmlEncode(p.EventInstance.Event.Title) };
                // The category colour is an HTML colour string converted to a Color, for example
                // #FF0000 becomes red.
                TableCell cell3 = new TableCell() { Text = Server.HtmlEncode(p.EventInstance.Event.Category.Name), ForeColor = ColorTranslator.FromHtml(p.EventInstance.Event.Category.Color) };
                TableCell cell4 = new TableCell() { Text = boolToText(p.Present), ForeColor = boolToColor(p.Present) };
                TableCell cell5 = new TableCell() { Text = boolToText(p.Clothes), ForeColor = boolToColor(p.Clothes) };
                TableCell cell6 = new TableCell() { Text = boolToText(p.Helmet), ForeColor = boolToColor(p.Helmet) };
                TableCell cell7 = new TableCell() { Text = boolToText(p.Stop), ForeColor = boolToColor(p.Stop) };
                row.CssClass = ((i % 2 == 0) ? "evenRow" : "oddRow");

                row.Cells.Add(cell1);
                row.Cells.Add(cell2);
                row.Cells.Add(cell3);
                row.Cells.Add(cell4);
                row.Cells.Add(cell5);
                row.Cells.Add(cell6);
                row.Cells.Add(cell7);

                tblPresences.Rows.Add(row);
            }
        }

        /// <summary>
        /// Turns a flag into the Dutch yes/no text used in the presence cells, paired with
        /// boolToColor for the colour.
        /// </summary>
        private string boolToText(bool b)
        {
            if (b)
                return "Ja";
            else
                return "Nee";
        }

        /// <summary>
        /// Green for true and red for false, matching boolToText.
        /// </summary>
        private System.Drawing.Color boolToColor(bool b)
        {
            if (b)
                return System.Drawing.Color.Green;
            else
                return System.Drawing.Color.Red;
        }

        /// <summary>
        /// Deletes the member whose id is in lblMemberId, then returns to leden.aspx; on a
        /// new-member page the label is empty, so the parse fails and a not-found message is shown
        /// instead.
        /// </summary>
        protected void lbtnContinueDelete_Click(object sender, EventArgs e)
        {
            string error = "";
            int id = -1;

            // Only admins delete members.
            if (_user == null || !_user.IsAdmin)
            {
                Log.Warn("LidDetail.aspx -> Unauthorized delete.");
                return;
            }

            try
            {
                id = int.Parse(lblMemberId.Text.Trim());
            }
            catch (Exception ex)
            {
                Log.Error("LidDetail.aspx -> Could not find member. id: " + lblMemberId.Text.Trim(), ex);
                error = "Kan het lid niet vinden.";
            }

            if (!error.Trim().Equals(""))
            {
                lblError.Text = error;
                lblError.Visible = true;
                return;
            }

            // Declared outside the try so catch and finally can reach it; it stays null if
            // BeginTransaction throws, hence the null checks.
            ITransaction tx = null;
            try
            {
                tx = SVFasadeImpl.BeginTransaction();
                SVFasadeImpl.DeleteMember(id);
                tx.Commit();
            }
            catch (Exception ex)
            {
                if (tx != null && tx.IsActive)
                    tx.Rollback();
                Log.Error("LidDetail.aspx -> Error deleting member.", ex);
                error = "Er is een fout opgetreden bij het verwijderen van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
            }
            finally
            {
                // Disposed in finally so the transaction is released on both success and failure.
                if (tx != null) tx.Dispose();
            }

            // Error ? -> show error on page.
            if (!error.Trim().Equals(""))
            {
                lblError.Text = error;
                lblError.Visible = true;
            }
            else
            {
                Response.Redirect("leden.aspx", false);
            }
        }
        
        /// <summary>
        /// Runs on a postback when the master page's season dropdown changes, and redraws the
        /// presence table for the member in lblMemberId.
        /// </summary>
        protected void masterPage_SeasonChanged(object sender, EventArgs e)
        {
            // A new member has no presences yet.
            if (lblMemberId.Text.Trim().Equals(""))
            {
                return;
            }
            // If loading fails, member stays this newly built object and the table is still
            // rebuilt from it.
            Member member = new Member();
            try
            {
                member = SVFasadeImpl.GetMember(int.Parse(lblMemberId.Text.Trim()));
            }
            catch (Exception ex)
            {
                Log.Error("LidDetail.aspx -> Could not find member. id: " + lblMemberId.Text.Trim(), ex);
                lblError.Visible = true;
                lblError.Text = "Kan het lid niet vinden.";
            }

            BuildPresencesList(member);
        }

        public SiteMaster Master
        {
            get
            {
                // The cast gives content pages typed access to OnSeasonChanged; it throws
                // InvalidCastException if the page uses a different master.
                return (SiteMaster)base.Master;
            }
        }
    }
}
