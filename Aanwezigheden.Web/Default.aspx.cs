/*
 * Handles sign-in. When the session already holds a user, the login panel is hidden. Otherwise the
 * button handler looks the user up through the facade, compares the password and, on a match,
 * fills the session and sends the browser to the members page. The other pages here read the
 * session "user" entry set by this handler to decide access and admin rights.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Default : Page
    {
        #region Fields

        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(typeof(Default));

        private User _user;

        protected Panel pnlLogin;
        protected Panel Panel1;
        protected ValidationSummary LoginUserValidationSummary;
        protected Label lblError;
        protected Label lblUsername;
        protected TextBox txtUsername;
        protected RequiredFieldValidator UserNameRequired;
        protected Label lblPassword;
        protected TextBox txtPassword;
        protected RequiredFieldValidator PasswordRequired;
        protected Button btnLogin;

        #endregion

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            // _user is used only within this request and is read from the session again on every
            // load.
            _user = (User)Session["user"];
            if (_user == null)
            {
                return;
            }
            pnlLogin.Visible = false;
            Log.Debug("Default.aspx -> current user: " +
                      _user.Name + "(Admin: " + _user.IsAdmin + ")");
        }

        protected void LoginButton_Click(object sender, EventArgs e)
        {
            try
            {
                User user = SVFasadeImpl.GetUser(
                    txtUsername.Text.Trim());
                // Both inputs are trimmed. The password comparison is ordinal and case-sensitive,
                // so "Secret" does not match "secret".
                if (user != null &&
                    txtPassword.Text.Trim()
                        .Equals(user.Password))
                {
                    // Session.Add overwrites an existing key, so signing in again replaces the
                    // previous user, name and address.
                    Session.Add("user", user);
                    Session.Add("userName", user.Name);
                    Session.Add("IP", Request.UserHostAddress);

                    Log.Info("Default.aspx -> User loged-in: " +
                             user.Name + "(Admin: " + user.IsAdmin + ")");
                    // Passing false lets the current request finish its page cycle before the
                    // browser follows the redirect.
                    Response.Redirect("leden.aspx", false);
                }
                else
                {
                    // An unknown user and a wrong password get the same message.
                    lblError.Text = "Gebruikersnaam of paswoord incorrect.";
                    Log.Debug(
                        "Default.aspx -> Unknown username or incorrect password: " +
                        txtUsername.Text.Trim());
                    lblError.Visible = true;
                }
            }
            catch (Exception ex)
            {
                // Lookup or session failures show a generic message and are logged with the
                // exception.
                lblError.Text =
                    "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                lblError.Visible = true;
                Log.Error("Default.aspx -> Error while logging-in: ", ex);
            }
        }

        #endregion
    }
}
