/*
 * Keeps one NHibernate session per web request. Init hooks BeginRequest, which opens a session and
 * stores it in HttpContext.Items under Key, and EndRequest, which flushes and closes it and clears
 * the slot. CurrentSession hands out that session and opens one if the slot is empty; outside a
 * web request it falls back to a single static session that every caller shares. Every session
 * comes from one static factory, built on first use from the NHibernate configuration.
 */
using System;
using System.Web;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Context;
using log4net;

namespace be.evtevik.SellaNex
{
    public class NHibernateHttpModule : IHttpModule
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(NHibernateHttpModule));
        /// <summary>
        /// Name of the HttpContext.Items slot that holds the session of the current request.
        /// </summary>
        public static readonly string Key = "NHibernateSession";

        /// <summary>
        /// Used only when there is no HttpContext; once opened it is reused and never closed by
        /// this class.
        /// </summary>
        private static ISession _session;
        private static ISessionFactory _factory;

        public static ISession CurrentSession {
            get {
                if ( HttpContext.Current == null ) {
                    // Hmm... for unit testing we can not use HttpContext, so we
                    // just need one session for all.
                    if ( _session != null )
                        return _session;
                    else {
                        _session = OpenSession();
                        return _session;

                    }
                }

                HttpContext ctx = HttpContext.Current;
                ISession session = ctx.Items[Key] as ISession;

                // If the slot is empty a session is opened and stored, so later calls in the same
                // request get the same one.
                if ( session == null ) {
                    session = OpenSession();
                    ctx.Items[Key] = session;
                }

                return session;
            }
        }

        #region IHttpModule Members

        void IHttpModule.Dispose() {
            // Nothing to do...
        }

        public void Init(HttpApplication application) {
            // hook into the begin and end request events
            application.BeginRequest += context_BeginRequest;
            application.EndRequest += context_EndRequest;
        }

        // methods to open and close a session per request
        private void context_BeginRequest(object sender, EventArgs e) {
            HttpApplication app = (HttpApplication)sender;
            HttpContext ctx = app.Context;
            ctx.Items[Key] = OpenSession();
        }

        private void context_EndRequest(object sender, EventArgs e) {
            HttpApplication app = (HttpApplication)sender;
            HttpContext ctx = app.Context;

            ISession session = ctx.Items[Key] as ISession;
            if ( session != null ) {
                try {
                    // Flush writes pending changes; a flush error is only logged, and the finally
                    // closes the session either way.
                    session.Flush();
                } catch ( Exception ex ) {
                    Log.Error("NHibernateHttpModule -> error flushing the session at the end of the request.", ex);
                } finally {
                    session.Close();
                }
            }

            // Clearing the slot keeps anything later in the request from picking up the closed
            // session.
            ctx.Items[Key] = null;
        }

        /*
         * Methods to manage sessions.
         */
        private static ISessionFactory GetFactory() {

            if ( _factory == null ) {
                try {
                    // Configure() with no arguments reads NHibernate's settings from the default
                    // configuration location. Any failure is logged and rethrown as
                    // InvalidOperationException, and _factory stays null, so the next call tries
                    // again.
                    _factory = new Configuration().Configure().BuildSessionFactory();
                } catch ( Exception ex ) {
                    Log.Error("NHibernateHttpModule -> error in init of NHibernate.", ex);
                    throw new InvalidOperationException("Failed to implement NHibernate configuration.");
                }
                if ( _factory == null ) {
                    Log.Error("NHibernateHttpModule -> factory == null.");
                    throw new InvalidOperationException("Call to Configuration.BuildSessionFactory() returned null.");
                }
            }
            return _factory;
        }

        public static ISession OpenSession() {
            ISession session = GetFactory().OpenSession();

            if ( session == null ) {
                Log.Error("NHibernateHttpModule -> factory.OpenSession returned null.");
                throw new InvalidOperationException("Call to factory.OpenSession() returned null.");
            }
            return session;
        }
        #endregion
    }
}
