using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace be.evtevik.Tests
{
    public static class Request
    {
        /// <summary>Runs an action in a request whose session holds the season, as the master page leaves it.</summary>
        public static void InSeason(object season, Action action)
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["season"] = season;
            HttpContext.Current = context;
            try { action(); }
            finally { HttpContext.Current = null; }
        }
    }
}
