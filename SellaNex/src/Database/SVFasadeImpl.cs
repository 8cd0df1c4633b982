/*
 * Static data-access layer that runs NHibernate Criteria queries and Save, Update and Delete calls
 * against the session from NHibernateHttpModule.CurrentSession, covering event instances,
 * categories, members, presences, presence counts, users and seasons. Reads that depend on the
 * season first call GetCurrentSeason. That method takes the Season stored in the ASP.NET session
 * under "season", falls back to an unbounded default, and the query then filters on its dates or
 * its SeasonId. No method here begins or commits a transaction or flushes the session. Writes
 * therefore depend on the caller committing the transaction from BeginTransaction or otherwise
 * flushing the shared session. Lookups by id use UniqueResult, so they return null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using be.evtevik.SellaNex.Database.Objects;
using NHibernate.Criterion;
using System.Web;

namespace be.evtevik.SellaNex.Database
{
    public static class SVFasadeImpl
    {
        /// <summary>
        /// Any failure on the try path lands in the catch and yields the fallback season instead of
        /// an exception from the session lookup. Such failures include having no HttpContext or
        /// session state, a missing key, or a stored value that is not a Season.
        /// </summary>
        private static Season GetCurrentSeason()
        {
            try
            {
                // No season in the session yet: the default below.
                return (Season)HttpContext.Current.Session["season"] ?? throw new InvalidOperationException("No season in the session.");
            }
            catch (Exception)
            {
                // Fallback season: StartDate DateTime.MinValue and EndDate DateTime.MaxValue make
                // every Between filter on dates match all rows, while SeasonId 0 is what
                // GetPresenceCount then filters on. It is built anew on each call and never
                // written back to the session.
                Season season = new Season();
                season.SeasonId = 0;
                season.Name = "";
                season.StartDate = DateTime.MinValue;
                season.EndDate = DateTime.MaxValue;
                return season;
            }
        }

        /// <summary>
        /// Returns the transaction object of the shared session without starting it;
        /// BeginTransaction below is what starts one.
        /// </summary>
        public static ITransaction GetTransaction()
        {
            return NHibernateHttpModule.CurrentSession.Transaction;
        }

        public static ITransaction BeginTransaction()
        {
            return NHibernateHttpModule.CurrentSession.BeginTransaction();
        }

        #region EventInstance

        /// <summary>
        /// Retrieves all event instances of the current season.
        /// </summary>
        public static IList<EventInstance> GetEventInstancesList()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            Season season = GetCurrentSeason();

            ICriteria crit = session.CreateCriteria(typeof(EventInstance));
            // Between is inclusive on both ends, so an instance starting exactly on the season's
            // StartDate or EndDate is included; with the fallback season every instance matches.
            crit.Add(Restrictions.Between("StartDate", season.StartDate, season.EndDate));

            crit.AddOrder(new Order("StartDate", true));
            // Join fetching loads Event, EventDetail and Category in the same SQL query as the
            // instances, so reading them from the returned list needs no further lazy loads.
            crit.SetFetchMode("Event", FetchMode.Join);
            crit.SetFetchMode("EventDetail", FetchMode.Join);
            crit.SetFetchMode("Category", FetchMode.Join);
            return crit.List<EventInstance>();
        }
        /// <summary>
        /// Retrieves an event based on its eventInstanceId.
        /// </summary>
        /// <param name="eventInstanceId">Identifies the event.</param>
        /// <returns>An event instance.</returns>
        public static EventInstance GetEventInstance(int eventInstanceId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(EventInstance));
            crit.Add(Restrictions.Eq("Id", eventInstanceId));
            // UniqueResult returns null when no row has this Id and throws if more than one row
            // does.
            return crit.UniqueResult<EventInstance>();
        }
        #endregion
        #region Category

        public static IList<Category> GetCategoriesList()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Category));
            // Sorted ascending on the mapped property named Order, not on name or id.
            crit.AddOrder(new Order("Order", true));
            return crit.List<Category>();
        }
        #endregion

        #region Member
        public static IList<Member> GetMembersList()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Member));
            crit.AddOrder(new Order("Name", true));
            return crit.List<Member>();
        }
        public static void UpdateMember(Member member)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Update(member);
        }
        public static Member InsertMember(Member member)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            // Save gives the passed object its identifier; the same instance is returned so the
            // caller can read the new id from it.
            session.Save(member);
            return member;
        }
        /// <summary>
        /// Removes the member's presences before the member itself, since each Presence refers to
        /// its Member; deleting the member alone would leave presences pointing at a removed
        /// member.
        /// </summary>
        public static void DeleteMember(int memberId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            // query member
            ICriteria crit = session.CreateCriteria(typeof(Member));
            crit.Add(Restrictions.Eq("MemberId", memberId));
            Member member = crit.UniqueResult<Member>();
            // delete presences
            foreach (Presence p in member.Presences)
                session.Delete(p);
            // delete member
            session.Delete(member);
        }
        public static Member GetMember(int memberId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Member));
            crit.Add(Restrictions.Eq("MemberId", memberId));
            return crit.UniqueResult<Member>();
        }
        #endregion

        #region Presence
        public static IList<Presence> GetPresenceList()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Presence));
            // EventInstance.Id and Member.MemberId are the identifiers of the associations, which
            // Criteria can order on without an alias; the result is grouped by event instance,
            // then by member.
            crit.AddOrder(new Order("EventInstance.Id", true));
            crit.AddOrder(new Order("Member.MemberId", true));
            return crit.List<Presence>();
        }
        public static IList<Presence> GetPresenceList(int eventInstanceId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Presence));
            crit.Add(Restrictions.Eq("EventInstance.Id", eventInstanceId));
            crit.AddOrder(new Order("Member.MemberId", true));
            return crit.List<Presence>();
        }
        public static IList<Presence> GetMemberPresenceList(int memberId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            Season season = GetCurrentSeason();

            ICriteria crit = session.CreateCriteria(typeof(Presence));
            // The alias joins EventInstance as "event" so its StartDate can serve both the season
            // filter and the ordering; the list holds only this member's presences in the current
            // season, in event start order.
            crit.CreateAlias("EventInstance", "event");
            crit.Add(Restrictions.Eq("Member.MemberId", memberId));
            crit.Add(Restrictions.Between("event.StartDate", season.StartDate, season.EndDate));
            crit.AddOrder(new Order("event.StartDate", true));
            return crit.List<Presence>();
        }
        public static Presence GetPresence(int presenceId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Presence));
            crit.Add(Restrictions.Eq("PresenceId", presenceId));
            return crit.UniqueResult<Presence>();
        }
        public static Presence InsertPresence(Presence presence)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Save(presence);
            return presence;
        }
        public static void UpdatePresence(Presence presence)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Update(presence);
        }
        /// <summary>
        /// Loads the presence by id, then deletes it; the overload below takes an already loaded
        /// entity and skips the query.
        /// </summary>
        public static void DeletePresence(int presenceId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            // query presence
            ICriteria crit = session.CreateCriteria(typeof(Presence));
            crit.Add(Restrictions.Eq("PresenceId", presenceId));
            Presence presence = crit.UniqueResult<Presence>();
            session.Delete(presence);
        }
        public static void DeletePresence(Presence presence)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Delete(presence);
        }
        #endregion
        #region PresenceCount
        public static IList<PresenceCount> GetPresenceCount()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            Season season = GetCurrentSeason();

            ICriteria crit = session.CreateCriteria(typeof(PresenceCount));
            // Filters on SeasonId, not on dates: while the fallback season is in use this matches
            // only rows whose SeasonId is 0.
            crit.Add(Restrictions.Eq("SeasonId", season.SeasonId));

            crit.AddOrder(new Order("MemberId", true));
            return crit.List<PresenceCount>();
        }
        #endregion
        #region User
        public static User GetUser(string username)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(User));
            // Exact match on Name: returns null for an unknown name and throws if two users share
            // the name, which the login handler in Default.aspx.cs turns into its generic error
            // message.
            crit.Add(Restrictions.Eq("Name", username));
            return crit.UniqueResult<User>();
        }
        #endregion
        #region Season
        public static IList<Season> GetSeasonList()
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Season));
            // The false flag sorts descending, so the season with the latest StartDate comes
            // first.
            crit.AddOrder(new Order("StartDate", false));
            return crit.List<Season>();
        }
        public static Season GetSeason(int seasonId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            ICriteria crit = session.CreateCriteria(typeof(Season));
            crit.Add(Restrictions.Eq("SeasonId", seasonId));
            return crit.UniqueResult<Season>();
        }
        public static Season InsertSeason(Season season)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Save(season);
            return season;
        }
        public static void UpdateSeason(Season season)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            session.Update(season);
        }
        /// <summary>
        /// Only the Season itself is deleted; unlike DeleteMember, no related rows are removed
        /// first.
        /// </summary>
        public static void DeleteSeason(int seasonId)
        {
            ISession session = NHibernateHttpModule.CurrentSession;
            // query obj
            ICriteria crit = session.CreateCriteria(typeof(Season));
            crit.Add(Restrictions.Eq("SeasonId", seasonId));
            Season season = crit.UniqueResult<Season>();
            session.Delete(season);
        }
        #endregion
    }
}
