/*
 * Gives data-access code one NHibernate session per web request, plus a shared fallback session
 * when no HttpContext exists. As an IHttpModule it opens a session at BeginRequest and stores it
 * in HttpContext.Items under Key. CurrentSession hands that same object to callers, and EndRequest
 * flushes, closes and clears it. The session factory is built lazily on the first OpenSession call
 * and kept in a static field from then on.
 */
using System;
using System.Web;
using NHibernate;
using NHibernate.Cfg;
using log4net;



namespace be.evtevik.aanwezigheden.db.Fasade
{
    public class NHibernateHttpModule : IHttpModule
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(NHibernateHttpModule));
        public static readonly string Key = "NHibernateSession";

        /// <summary>
        /// Used outside a web request; once opened it is reused by every later context-less call,
        /// and nothing here closes it.
        /// </summary>
        private static ISession _session;
        /// <summary>
        /// Stays null until the first session is opened, then GetFactory reuses it.
        /// </summary>
        private static ISessionFactory _factory;

        public static ISession CurrentSession
        {
            get
            {
                // HttpContext.Current is null on threads that are not serving a request.
                HttpContext context = HttpContext.Current;

                if (context == null)
                {
                    // We're running a job or service in a separate thread. Store the session in the static variable.
                    if (_session != null)
                    {
                        return _session;
                    }

                    _session = OpenSession();
                    return _session;
                }

                // Retrieve the current session from the HttpContext.
                ISession session = context.Items[Key] as ISession;

                // If it hasn't been opened yet, open it.
                if (session == null)
                {
                    // Only reached if BeginRequest did not run or Items was cleared; storing the
                    // new session lets later calls in the same request share it, and EndRequest
                    // still closes it.
                    session = OpenSession();
                    context.Items[Key] = session;
                }

                return session;
            }
        }

        void IHttpModule.Dispose() { }

        public void Init(HttpApplication application)
        {
            application.BeginRequest += new EventHandler(context_BeginRequest);
            application.EndRequest += new EventHandler(context_EndRequest);
        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;

            ISession session = OpenSession();
            context.Items[Key] = session;
        }

        private void context_EndRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;

            ISession session = context.Items[Key] as ISession;

            if (session != null)
            {
                try
                {
                    // Flush pushes the pending Save, Update and Delete calls made through this
                    // session to the database; a failure is only logged, not rethrown.
                    session.Flush();
                }
                catch (Exception ex)
                {
                    Log.Error("NHibernateHttpModule -> error flushing the session at the end of the request.", ex);
                }
                finally
                {
                    // Runs whether or not Flush threw, so the session is closed at the end of
                    // every request that had one.
                    session.Close();
                }
            }

            // Cleared so a CurrentSession call after EndRequest opens a new session instead of
            // returning the closed one.
            context.Items[Key] = null;
        }


        private static ISessionFactory GetFactory()
        {
            if (_factory == null)
            {
                try
                {
                    // Configure() loads the default NHibernate configuration; any failure is
                    // logged and rewrapped, so callers see one exception type.
                    _factory = new Configuration().Configure().BuildSessionFactory();        
                }
                catch (Exception ex)
                {
                    Log.Error("NHibernateHttpModule -> error in init of NHibernate.", ex);
                    throw new InvalidOperationException("Failed to implement NHibernate configuration.", ex);
                }

                if (_factory == null)
                {
                    Log.Error("NHibernateHttpModule -> factory == null.");
                    throw new InvalidOperationException("Call to Configuration.BuildSessionFactory() returned null.");
                }
            }

            return _factory;
        }

        public static ISession OpenSession()
        {
            ISession s = GetFactory().OpenSession();

            if (s == null)
            {
                Log.Error("NHibernateHttpModule -> factory.OpenSession returned null.");
                throw new InvalidOperationException("Call to factory.OpenSession() returned null.");
            }

            return s;
        }
    }
}
