using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using log4net;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;

namespace be.evtevik.aanwezigheden.web
{
    public class Seizoenen : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
