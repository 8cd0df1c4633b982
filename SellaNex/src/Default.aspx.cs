/*
 * Code-behind of the login page. Page_Load hides the login panel when a User is already in the
 * session. LoginButton_Click checks the entered credentials through SVFasadeImpl.GetUser, stores
 * the user in the session and redirects to leden.aspx, or otherwise shows an error in lblError.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using be.evtevik.SellaNex.Database;
using be.evtevik.SellaNex.Database.Objects;
using log4net;
using NHibernate;

namespace be.evtevik.SellaNex
{
    public partial class Default : System.Web.UI.Page
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Default));

        private User _user;

        protected void Page_Load(object sender, EventArgs e)
        {
            lblError.Visible = false;
            // Session["user"] is filled by LoginButton_Click below; null means nobody is logged
            // in, so the login panel stays visible.
            _user = (User)Session["user"];	
            // user logged in
            if (_user != null)
            {
                pnlLogin.Visible = false;
                Log.Debug("Default.aspx -> current user: " + _user.Name + "(Admin: " + _user.Admin + ")");
            }
        }

        protected void LoginButton_Click(object sender, EventArgs e)
        {
            try
            {
                User user = SVFasadeImpl.GetUser(txtUsername.Text.Trim());
                // returning user
                if (user != null && txtPassword.Text.Trim().Equals(user.Password))
                {
                    Session.Add("user", user);
                    Session.Add("userName", user.Name);
                    Session.Add("IP", Request.UserHostAddress);
                    Log.Info("Default.aspx -> User loged-in: " + user.Name +"(Admin: " + user.Admin + ")");
                    // endResponse false lets the request finish normally instead of ending the
                    // thread with an exception, which the catch below would otherwise log as a
                    // login error.
                    Response.Redirect("leden.aspx", false);
                }
                    // invalid username and password
                else
                {
                    lblError.Text = "Gebruikersnaam of paswoord incorrect.";
                    Log.Debug("Default.aspx -> Unknown username or incorrect password: " + txtUsername.Text.Trim());
                    lblError.Visible = true;
                }
            }
            catch (Exception ex)
            {
                    lblError.Text = "Er is een fout gebeurt. Probeer opnieuw of contacteer de beheerder.";
                    lblError.Visible = true;
                    Log.Error("Default.aspx -> Error while logging-in: ", ex);
            }
        }
    }
}
