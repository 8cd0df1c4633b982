/*
 * Shows one club member in a form, either blank for a new member or filled from the database for
 * an existing one, and lets an admin save or delete it and see that member's presences. Page_Load
 * reads the logged-in User from session, picks the mode from the query string and enables the
 * fields only for admins. lblMemberId, empty for a new member, is what the later handlers use to
 * tell insert from update and to find the member again on postback. The toolbar click checks the
 * form and inserts or updates inside a transaction, the delete link removes the member, and both
 * return to leden.aspx on success. BuildPresencesList fills the presence table and runs again when
 * the master page reports a season change.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Globalization;
using NHibernate;

using log4net;

using be.evtevik.SellaNex.Database;
using be.evtevik.SellaNex.Database.Objects;

namespace be.evtevik.SellaNex
{
    public partial class LidDetail : System.Web.UI.Page
    {
        /// <summary>
        /// _memberId and _mode are only filled from the query string on the first request; on
        /// postbacks they keep their default values, and the handlers read the id from lblMemberId.
        /// </summary>
        private int _memberId;
        private String _mode;

        /// <summary>
        /// Reloaded from session on every request in Page_Load, which runs before the toolbar and
        /// delete handlers, so their admin checks see the current user.
        /// </summary>
        private User _user;

        /// <summary>
        ///  Logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(LidDetail));

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            lblError.Text = "";
            _user = (User)Session["user"];
            // The master page object is new on each request, so the handler has to be attached
            // every time, postbacks included, for a season change to reach this page.
            this.Master.OnSeasonChanged += masterPage_SeasonChanged;

            // Without a logged-in user the page goes back to the start page; passing false lets
            // the response end normally, and the return keeps the rest of the load from running.
            if ( _user == null ) {
                Response.Redirect("Default.aspx", false);
                return;
            }

            // Form setup happens only on the first request; on postbacks the controls keep their
            // state from view state.
            if ( !IsPostBack ) {

                _mode = Request.Params["mode"];

                // A missing or non-numeric id leaves _memberId at 0, which fails the id > 0 test
                // of the edit branch and falls through to the error branch; for example
                // ?mode=edit&id=abc shows the load error.
                try {
                    _memberId = int.Parse(Request.Params["id"]);
                } catch ( Exception ex ) {
                    Log.Debug("LidDetail.aspx -> no valid member id.", ex);
                }

                // No mode at all is treated as new. Delete is dropped because there is nothing to
                // delete yet, and lblMemberId stays empty, which the save handler reads as an
                // insert.
                if ( _mode == null || _mode.Equals("new") ) {
                    //nieuw lid.
                    lblHeading.Text = "Nieuw lid.";
                    MenuItem item = mnuToolbar.FindItem("Delete");
                    mnuToolbar.Items.Remove(item);
                    if ( _user.Admin ) {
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
                    } else {
                        // Non-admins may not create members: the attempt is logged and the user is
                        // sent back to the member list.
                        Log.Warn("LidDetail.aspx -> Unauthorized access. User: " + _user.UserId + " - " + _user.Name );
                        Response.Redirect("leden.aspx", false);
                    }

                }
                else if ( _mode.Equals("edit") && _memberId > 0 ) {
                    //wijzig lid.
                    lblHeading.Text = "Wijzig lid.";
                    if ( _user.Admin ) {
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
                    } else {
                        // For a non-admin the form is read-only: Save and Delete are removed, and
                        // the account and family insurance boxes switch to password mode, which
                        // ASP.NET renders without their value, so those two fields reach the
                        // browser empty.
                        MenuItem item = mnuToolbar.FindItem("Save");
                        mnuToolbar.Items.Remove(item);
                        item = mnuToolbar.FindItem("Delete");
                        mnuToolbar.Items.Remove(item);
                        txtAccount.TextMode = TextBoxMode.Password;
                        txtFamilyInsurance.TextMode = TextBoxMode.Password;
                    }

                    try {
                        Member member = SVFasadeImpl.GetMember(_memberId);
                        // Writing the id into the label marks the form as an existing member; the
                        // label text survives postbacks in view state and is what save, delete and
                        // the season handler parse.
                        lblMemberId.Text = member.MemberId.ToString(CultureInfo.InvariantCulture);
                        txtName.Text = member.Name;
                        txtStreet.Text = member.Street;
                        txtPostalcode.Text = member.PostalCode;
                        txtCity.Text = member.City;
                        txtHomePhone.Text = member.HomePhone;
                        txtGsm.Text = member.Gsm;
                        txtWorkPhone.Text = member.WorkPhone;
                        txtEmail.Text = member.Email;
                        txtAccount.Text = member.AccountNumber;
                        txtFamilyInsurance.Text = member.FamilyInsurance;
                        txtVWBNumber.Text = member.VWBNumber;
                        // Uses the same dd/MM/yyyy pattern the save handler parses, so an
                        // unchanged date passes the save check again.
                        txtBirthDate.Text = member.BirthDate.ToString("dd/MM/yyyy");

                        BuildPresencesList(member);
                    } catch ( Exception ex ) {
                        // Any failure while loading, a member that cannot be found included,
                        // leaves the form as it is and shows an error instead of throwing.
                        Log.Error("LidDetail.aspx -> Could not find member. id: " + _memberId, ex);
                        lblError.Visible = true;
                        lblError.Text = "Lid kan niet gevonden worden. ID incorrect?";
                    }
                }
                else {
                    // fout.
                    lblHeading.Text = "Lid wijzigen/toevoegen.";
                    // Reached for an unknown mode, or for edit without a positive id.
                    Log.Error("LidDetail.aspx -> Unknow 'mode' parameter or no 'member id' parameter.");
                    lblError.Visible = true;
                    lblError.Text = "Fout tijdens het laden van de pagina. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                }
            }
        }

        /// <summary>
        /// Handles the toolbar, but only the Save item does work here; any other item leaves error
        /// empty and so ends in the redirect to leden.aspx at the bottom.
        /// </summary>
        protected void mnuToolbar_MenuItemClick(object sender, MenuEventArgs e)
        {
            Member member = null;
            String error = "";

            // alleen een admin mag een lid opslaan.
            if ( _user == null || !_user.Admin ) {
                // A click from a non-admin is logged and ignored, with no message shown.
                Log.Warn("LidDetail.aspx -> Unauthorized save.");
                return;
            }

            // Add/Update member
            if ( e.Item.Value.Equals("Save") ) {
                #region Save/Add member
                // Each check runs only while error is still empty, so the user sees the first rule
                // that fails, in the order name, email, VWB number, birth date.
                if ( error.Equals("") && txtName.Text.Trim().Equals("") ) {
                    error = "Gelieve een naam op te geven.";
                }

                if ( error.Equals("") && txtEmail.Text.Trim().Equals("") ) {
                    error = "Gelieve een email adres op te geven.";
                }

                // A VWB number is optional, but if given it must be exactly eight digits after
                // trimming; 1234567 or 12345678A are rejected.
                if ( error.Equals("") && !txtVWBNumber.Text.Trim().Equals("") &&
                    !Regex.IsMatch(txtVWBNumber.Text.Trim(), @"^[0-9]{8}$")) {
                    error = "Ongeldig VWB-nummer.";
                }

                // The pattern checks day 01-31, month 01-12 and a year 19xx or 20xx, with -,
                // space, . or / between the parts, and is not anchored at the end. Text that
                // passes still goes through ParseExact below, which catches impossible dates:
                // 31/02/2001 passes the pattern but fails the parse and gets the format message.
                if ( error.Equals("") && !txtBirthDate.Text.Trim().Equals("") &&
                    !Regex.IsMatch(txtBirthDate.Text.Trim(), @"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d")) {

                    error = "Ongeldige geboortedatum.";
                }
                else if ( error.Equals("") && !txtBirthDate.Text.Trim().Equals("") ) {
                    try {
                        // The result is discarded, because this only tests that the text parses;
                        // with a null provider the current culture decides what the / in the
                        // pattern matches.
                        DateTime.ParseExact(txtBirthDate.Text.Trim(), "dd/MM/yyyy", null);
                    } catch ( Exception ex ) {
                        Log.Info("LidDetail -> Invalid date: " + txtBirthDate.Text + ".", ex);
                        error = "Ongeldige geboortedatum. Gelieve het volgende formaat te gebruiken DD/MM/YYYY.";
                    }
                }

                if ( error.Equals("") ) {
                    // An empty id label means a new member; otherwise the stored member is
                    // reloaded, so its properties this form does not set keep their values.
                    if ( lblMemberId.Text.Trim().Equals("") ) {
                        //we gaan een nieuw lid toevoegen.
                        member = new Member();
                    }
                    else {
                        // we gaan een bestaand lid updaten.
                        try {
                            member = SVFasadeImpl.GetMember(int.Parse(lblMemberId.Text.Trim()));
                        } catch ( Exception ex ) {
                            Log.Error("LidDetail.aspx -> Could not find member. id: " + lblMemberId.Text.Trim(), ex);
                            error = "Kan het lid niet vinden.";
                        }
                    }

                    if ( error.Equals("") && member != null ) {
                        member.Name = txtName.Text.Trim();
                        member.Email = txtEmail.Text.Trim();
                        member.Street = txtStreet.Text.Trim();
                        member.PostalCode = txtPostalcode.Text.Trim();
                        member.City = txtCity.Text.Trim();
                        member.HomePhone = txtHomePhone.Text.Trim();
                        member.Gsm = txtGsm.Text.Trim();
                        member.WorkPhone = txtWorkPhone.Text.Trim();
                        member.Email = txtEmail.Text.Trim();
                        member.AccountNumber = txtAccount.Text.Trim();
                        member.FamilyInsurance = txtFamilyInsurance.Text.Trim();
                        member.VWBNumber = txtVWBNumber.Text.Trim();

                        // An empty or unparsable birth date is logged and BirthDate is left
                        // unchanged, which on an existing member keeps the loaded value.
                        try { 
                            member.BirthDate = DateTime.ParseExact(txtBirthDate.Text.Trim(), "dd/MM/yyyy", null);
                        } catch ( Exception ex ) {
                            Log.Info("LidDetail -> Invalid date: " + txtBirthDate.Text + ".", ex);
                        }

                        // Insert and update each run in their own transaction; on failure it is
                        // rolled back only if it is still active, and the error message is shown
                        // instead of redirecting.
                        if ( lblMemberId.Text.Trim().Equals("") ) {
                            using ( ITransaction transaction = SVFasadeImpl.GetTransaction() ) {
                                try {
                                    transaction.Begin();
                                    SVFasadeImpl.InsertMember(member);
                                    transaction.Commit();
                                } catch ( Exception ex ) {
                                    if ( transaction.IsActive ) transaction.Rollback();
                                    Log.Error("LidDetail.aspx -> Error inserting member.", ex);
                                    error = "Er is een fout opgetreden bij het opslaan van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                                }
                            }
                        }
                        else {
                            // The id is set again from the label before the update, the same id
                            // the member was loaded with.
                            member.MemberId = int.Parse(lblMemberId.Text.Trim());
                            using ( ITransaction transaction = SVFasadeImpl.GetTransaction() ) {
                                try { 
                                    transaction.Begin();
                                    SVFasadeImpl.UpdateMember(member);
                                    transaction.Commit();
                                } catch ( Exception ex ) {
                                    if ( transaction.IsActive ) transaction.Rollback();
                                    Log.Error("LidDetail.aspx -> Error updating member.", ex);
                                    error = "Er is een fout opgetreden bij het opslaan van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                                }
                            }
                        }
                    }

                }
                #endregion
            }

            // Any error keeps the user on the form with the message; success returns to the member
            // list.
            if ( !error.Trim().Equals("") ) {
                lblError.Text = error;
                lblError.Visible = true;
            }
            else {
                // close detail dialog.
                Response.Redirect("leden.aspx", false);
            }
        }

        /// <summary>
        /// Rebuilds the presence table for a member: it keeps the header row, drops the rest, loads
        /// the member's presences and adds one row per presence. presences starts as an empty list,
        /// so a failed load adds no rows and the label keeps its (???) count.
        /// </summary>
        private void BuildPresencesList(Member member)
        {
            lblPresences.Text = "Aanwezigheden (???)";
            System.Collections.Generic.IList<Presence> presences = new System.Collections.Generic.List<Presence>();

            //<TableRow CssClass="headerRow"> --> Behoud enkel deze rij.
            TableRow header = tblPresences.Rows[0];
            // The header is taken before clearing because Clear also removes it, along with the
            // data rows of an earlier build.
            tblPresences.Rows.Clear();
            // Controls.Add: on Mono, Rows.Add skips a row that Rows.Clear() has just removed.
            tblPresences.Controls.Add(header);

            // Lijst van aanwezgheden.
            try {
                presences = SVFasadeImpl.GetMemberPresenceList(member.MemberId);
                // aangepaste label.
                lblPresences.Text = "Aanwezigheden (" + presences.Count() + ")";
            } catch ( Exception ex ) {
                Log.Error("LidDetail.aspx -> Could not get member presences. id: " + _memberId, ex);
                lblError.Visible = true;
                lblError.Text = "Aanwezigheden voor dit lid konden niet geladen worden. ID incorrect?";
            }
            
            for ( int i = 0; i < presences.Count; i++ ) {
                Presence presence = presences.ElementAt(i);

                TableRow row = new TableRow();
                TableCell date = new TableCell() {
                    Text = presence.EventInstance.StartDate.ToLongDateString()
                };
                // Summary and category name are HTML-encoded because cell Text is written to the
                // page as it is; the date comes from a DateTime.
                TableCell summary = new TableCell() {
                    Text = Server.HtmlEncode(presence.EventInstance.Event.EventDetail.Summary)
                };
                // The category's Color string is turned into a color by ColorTranslator.FromHtml,
                // which takes forms such as #FF0000 or a color name.
                TableCell category = new TableCell() {
                    Text = Server.HtmlEncode(presence.EventInstance.Event.Category.Name),
                    ForeColor = System.Drawing.ColorTranslator.FromHtml(presence.EventInstance.Event.Category.Color)
                };
                // The four yes/no cells go through boolToText and boolToColor, so true shows a
                // green Ja and false a red Nee.
                TableCell present = new TableCell() {
                    Text = boolToText(presence.Present),
                    ForeColor = boolToColor(presence.Present)
                };
                TableCell inClubClothes = new TableCell() {
                    Text = boolToText(presence.InClubClothes),
                    ForeColor = boolToColor(presence.InClubClothes)
                };
                TableCell wearHelmet = new TableCell() {
                    Text = boolToText(presence.WearingHelmet),
                    ForeColor = boolToColor(presence.WearingHelmet)

                };
                TableCell presentOnStop = new TableCell() {
                    Text = boolToText(presence.PresentOnStop),
                    ForeColor = boolToColor(presence.PresentOnStop)
                };

                // Rows alternate styles, and the first presence (i = 0) gets evenRow.
                row.CssClass = ( i % 2 == 0 ? "evenRow" : "oddRow" );
                row.Cells.Add(date);
                row.Cells.Add(summary);
                row.Cells.Add(category);
                row.Cells.Add(present);
                row.Cells.Add(inClubClothes);
                row.Cells.Add(wearHelmet);
                row.Cells.Add(presentOnStop);

                tblPresences.Rows.Add(row);
            }
        }

        private string boolToText(bool b)
        {
            if ( b ) return "Ja";
            return "Nee";
        }

        private Color boolToColor(bool b)
        {
            return b ? Color.Green : Color.Red;
        }

        /// <summary>
        /// Deletes the member whose id is in lblMemberId, for admins only; on a new member the
        /// empty label fails the parse and the not-found message is shown.
        /// </summary>
        protected void lbtnContinueDelete_Click(object sender, EventArgs e)
        {
            string error = "";

            // alleen een admin mag een lid verwijderen.
            if ( _user == null || !_user.Admin ) {
                Log.Warn("LidDetail.aspx -> Unauthorized delete.");
                return;
            }

            // Get the member id.
            int memberId = -1;
            try {
                memberId = int.Parse(lblMemberId.Text.Trim());
            } catch ( Exception ex ) {
                Log.Error("LidDetail.aspx -> Could not find member. id: " + lblMemberId.Text.Trim(), ex);
                error = "Kan het lid niet vinden.";
            }

            if ( !error.Trim().Equals("") ) {
                lblError.Text = error;
                lblError.Visible = true;
                return;
            }

            ITransaction transaction = null;
            try {
                // Commit follows here without a Begin call, unlike the save handler's
                // GetTransaction path; the finally disposes the transaction on every path.
                transaction = SVFasadeImpl.BeginTransaction();
                SVFasadeImpl.DeleteMember(memberId);
                transaction.Commit();
            } catch ( Exception ex ) {
                if ( transaction != null && transaction.IsActive )
                    transaction.Rollback();
                Log.Error("LidDetail.aspx -> Error deleting member.", ex);
                lblError.Text = "Er is een fout opgetreden bij het verwijderen van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt.";
                lblError.Visible = true;
                // On failure the user stays on the page with the message; only a successful delete
                // reaches the redirect.
                return;
            } finally {
                if ( transaction != null ) transaction.Dispose();
            }

            // close detail dialog.
            Response.Redirect("leden.aspx", false);
        }

        /// <summary>
        /// Called through the master's OnSeasonChanged after the season dropdown changes, to redraw
        /// the presence table for the member shown.
        /// </summary>
        protected void masterPage_SeasonChanged(object sender, EventArgs e)
        {
            // een nieuw lid heeft nog geen aanwezigheden.
            if ( lblMemberId.Text.Trim().Equals("") ) return;
            Member member = new Member();
            try {
                member = SVFasadeImpl.GetMember(int.Parse(lblMemberId.Text.Trim()));
            } catch ( Exception ex ) {
                Log.Error("LidDetail.aspx -> Could not find member. id: " + lblMemberId.Text.Trim(), ex);
                lblError.Visible = true;
                lblError.Text = "Kan het lid niet vinden.";
            }

            BuildPresencesList(member);
        }

        /// <summary>
        /// Hides Page.Master with a typed version so OnSeasonChanged can be reached; the cast
        /// throws if the page gets a master of another type.
        /// </summary>
        public SiteMaster Master 
        {
            get { return (SiteMaster)base.Master; }
        }
    }
}
