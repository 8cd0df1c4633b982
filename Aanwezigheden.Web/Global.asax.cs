/*
 * Reads the log4net settings from the application configuration once at startup, so the pages'
 * static loggers write output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using log4net.Config;

namespace be.evtevik.aanwezigheden.web
{
    public class Global : HttpApplication
    {
        protected void Application_BeginRequest(object sender, EventArgs e)
        {}

        protected void Application_Start(Object sender, EventArgs e)
        {
            XmlConfigurator.Configure();
        }
    }
}
