/*
 * Static data-access layer in which each method takes NHibernateHttpModule.CurrentSession and runs
 * a LINQ query or a Save, Update or Delete on it. All calls within one request therefore share a
 * session and the objects it has loaded. Season-bound queries read the season kept in ASP.NET
 * session state through GetCurrentSeason. No method flushes or commits; changes reach the database
 * when the caller commits a transaction from BeginTransaction, or when the module flushes at
 * request end. Lookups by id use First and throw InvalidOperationException when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using be.evtevik.aanwezigheden.db.Model;
using NHibernate.Linq;

namespace be.evtevik.aanwezigheden.db.Fasade
{
    public static class SVFasadeImpl
    {
        /// <summary>
        /// Any failure yields a Season with Id 0 spanning DateTime.MinValue to MaxValue. That
        /// covers no HttpContext or session state, no stored value, and a value that is not a
        /// Season. The date filters then match every date, while GetPresenceCount matches only rows
        /// with SeasonId 0.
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
                return new Model.Season
                {
                    Id = 0,
                    Name = "",
                    StartDate = DateTime.MinValue,
                    EndDate = DateTime.MaxValue
                };
            }
        }

        public static NHibernate.ITransaction GetTransaction()
        {
            // Gives the current session's transaction object without beginning one.
            return NHibernateHttpModule.CurrentSession.Transaction;
        }

        public static NHibernate.ITransaction BeginTransaction()
        {
            return NHibernateHttpModule.CurrentSession.BeginTransaction();
        }

        /// <summary>
        /// Get a full list of eventinstances from the current season. 
        /// </summary>
        /// <returns>Returns an event instances list ordered by startdate asc.</returns>
        public static IList<EventInstance> GetEventInstancesList()
        {
            var ses = NHibernateHttpModule.CurrentSession;
            var currentSeason = GetCurrentSeason();

            // Both StartDate bounds are inclusive; Fetch and ThenFetch load each instance's Event
            // and that Event's Category in the same query.
            return ses.Query<EventInstance>()
                .Where(x => x.StartDate >= currentSeason.StartDate && x.StartDate <= currentSeason.EndDate)
                .Where(x => x.Event.IsDeleted == false)
                .OrderBy(x => x.StartDate).Fetch(x => x.Event).ThenFetch(y => y.Category)
                .ToList();
        }

        public static EventInstance GetEventInstance(int eventInstanceId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            return ses.Query<EventInstance>()
                .First(x => x.Id == eventInstanceId);
        }

        public static IList<Member> GetMembersList()
        {
            var ses = NHibernateHttpModule.CurrentSession;

            return ses.Query<Member>().OrderBy(x => x.Name).ToList();
        }

        public static void UpdateMember(Member member)
        {
            // Update marks the given member as changed in the session; it is written when the
            // session flushes.
            NHibernateHttpModule.CurrentSession.Update(member);
        }

        public static Member InsertMember(Member member)
        {
            // Save assigns the identifier to the passed object, which is returned itself.
            NHibernateHttpModule.CurrentSession.Save(member);
            return member;
        }

        public static void DeleteMember(int memberId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Presences are fetched together with the member; ToList runs the query, and First
            // then throws if the id is unknown.
            var member = ses.Query<Member>().Where(x => x.Id == memberId).Fetch(x => x.Presences).ToList().First();

            // Each presence is deleted before the member it refers to.
            foreach (var p in member.Presences)
            {
                ses.Delete(p);
            }

            ses.Delete(member);
        }

        public static Member GetMember(int memberId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            return ses.Query<Member>()
                .First(x => x.Id == memberId);
        }

        /// <summary>
        /// Get a full list of presences based on an eventinstanceId.
        /// </summary>
        /// <returns>Returns a presence list ordered by member id asc.</returns>
        public static IList<Presence> GetPresenceList(int eventInstanceId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Presences of deleted events are left out even when the instance id matches.
            return ses.Query<Presence>()
                .Where(x => x.EventInstance.Id == eventInstanceId).Where(x => x.EventInstance.Event.IsDeleted == false)
                .OrderBy(x => x.Member.Id).ToList();
        }

        /// <summary>
        /// Get a full list of presences based on a memberId.
        /// </summary>
        /// <returns>Returns a presence list ordered by eventinstance startdate asc.</returns>
        public static IList<Presence> GetMemberPresenceList(int memberId)
        {
            var ses = NHibernateHttpModule.CurrentSession;
            var currentSeason = GetCurrentSeason();

            // Same inclusive season range as GetEventInstancesList, applied to the instance's
            // StartDate; EventInstance and its Event come in the same query.
            return ses.Query<Presence>()
                .Where(x => x.Member.Id == memberId)
                .Where(x => x.EventInstance.StartDate >= currentSeason.StartDate && x.EventInstance.StartDate <= currentSeason.EndDate)
                .Fetch(x => x.EventInstance).ThenFetch(y => y.Event)
                .OrderBy(x => x.EventInstance.StartDate).ToList();
        }

        public static Presence GetPresence(int presenceId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            return ses.Query<Presence>()
                .First(x => x.Id == presenceId);
        }

        public static Presence InsertPresence(Presence presence)
        {
            NHibernateHttpModule.CurrentSession.Save(presence);
            return presence;
        }

        public static void UpdatePresence(Presence presence)
        {
            NHibernateHttpModule.CurrentSession.Update(presence);
        }

        public static void DeletePresence(int presenceId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Loaded first because Delete takes the entity instance; an unknown id throws here.
            var p = ses.Query<Presence>()
                .First(x => x.Id == presenceId);


            ses.Delete(p);
        }

        public static void DeletePresence(Presence presence)
        {
            NHibernateHttpModule.CurrentSession.Delete(presence);
        }

        public static IList<PresenceCount> GetPresenceCount()
        {
            var ses = NHibernateHttpModule.CurrentSession;
            var currentSeason = GetCurrentSeason();

            // Rows are matched by the current season's Id, not by dates, and ordered by member id.
            return ses.Query<PresenceCount>().Where(x => x.SeasonId == currentSeason.Id).OrderBy(x => x.MemberId).ToList();
        }

        public static User GetUser(string username)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Throws InvalidOperationException when no user has that name.
            return ses.Query<User>().First(x => x.Name == username);
        }

        public static IList<Season> GetSeasonList()
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Newest season first.
            return ses.Query<Season>().OrderByDescending(x => x.StartDate).ToList();
        }

        public static Season GetSeason(int seasonId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            return ses.Query<Season>().First(x => x.Id == seasonId);
        }

        public static Season InsertSeason(Season season)
        {
            NHibernateHttpModule.CurrentSession.Save(season);
            return season;
        }

        public static void UpdateSeason(Season season)
        {
            NHibernateHttpModule.CurrentSession.Update(season);
        }

        public static void DeleteSeason(int seasonId)
        {
            var ses = NHibernateHttpModule.CurrentSession;

            // Loads through GetSeason, so an unknown id throws before anything is deleted.
            var season = GetSeason(seasonId);

            ses.Delete(season);
        }
    }
}
