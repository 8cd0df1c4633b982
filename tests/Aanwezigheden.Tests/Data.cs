/*
 * Creates the rows the tests work on and the web clients they log in with. On first use in a run,
 * the static constructor deletes every row whose name or title starts with "Test ". It does this
 * before any helper saves new rows, and Unique and Season give names with that prefix, so the next
 * run clears them. Each helper saves through Save, which commits at once, so a test's rows are
 * committed before its HTTP requests reach the site. LoggedIn builds on User to give a client with
 * a fresh account and, if one is passed, a chosen season.
 */
using System;
using System.Configuration;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;
using be.evtevik.Tests;
using NHibernate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace be.evtevik.aanwezigheden.Tests
{
    /// <summary>
    /// Test data, written through the app's own mappings. Every name starts with "Test ", and the first use
    /// in a run removes what earlier runs left.
    /// </summary>
    internal static class Data
    {
        // Read before any test builds an HttpContext: Mono's System.Web then takes over the configuration.
        public static readonly string SiteUrl = ConfigurationManager.AppSettings["SiteUrl"];

        public static ISession Session { get { return NHibernateHttpModule.CurrentSession; } }

        /// <summary>
        /// Field initialisers run before this body, so SiteUrl is read before the cleanup touches
        /// the session. Presences go first, and the instance delete still finds test events by
        /// title, so both must run before the Event rows are removed.
        /// </summary>
        static Data()
        {
            Session.CreateSQLQuery(@"
                DELETE FROM Presence WHERE MemberId IN (SELECT Id FROM Member WHERE Name LIKE 'Test %')
                    OR EventInstanceId IN (SELECT i.Id FROM EventInstance i JOIN Event e ON e.Id = i.EventId WHERE e.Title LIKE 'Test %');
                DELETE FROM Member WHERE Name LIKE 'Test %';
                DELETE FROM EventInstance WHERE EventId IN (SELECT Id FROM Event WHERE Title LIKE 'Test %');
                DELETE FROM Event WHERE Title LIKE 'Test %';
                DELETE FROM Category WHERE Name LIKE 'Test %';
                DELETE FROM Season WHERE Name LIKE 'Test %';
                DELETE FROM Users WHERE Name LIKE 'Test %';").ExecuteUpdate();
        }

        /// <summary>
        /// Keeps the first 8 of the Guid's 32 hex digits, giving "Test " plus 8 hex characters,
        /// which the cleanup's LIKE 'Test %' matches.
        /// </summary>
        public static string Unique() { return "Test " + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Each call commits its own transaction and returns the same object, now carrying the id
        /// that later helpers and page URLs use.
        /// </summary>
        public static T Save<T>(T entity)
        {
            using (var tx = Session.BeginTransaction())
            {
                Session.Save(entity);
                tx.Commit();
            }
            return entity;
        }

        public static User User(bool admin) { return Save(new User { Name = Unique(), Password = "paswoord", IsAdmin = admin }); }

        public static Season Season(int year)
        {
            // Season(y) runs from 1 January y to 31 December y 23:59:59, so an instance starting
            // at the last second of the year still falls inside.
            return Save(new Season { Name = "Test " + year, StartDate = new DateTime(year, 1, 1), EndDate = new DateTime(year, 12, 31, 23, 59, 59) });
        }

        public static Member Member()
        {
            return Save(new Member { Name = Unique(), Email = "lid@example.be", VWBNumber = "12345678", AccountNumber = "BE68 5390 0754 7034",
                Insurance = "FAM-1", City = "Gent", BirthDate = new DateTime(1980, 4, 5) });
        }

        public static EventInstance Instance(DateTime start, bool deleted = false)
        {
            // Every call saves a new category with the same name and colour, so page tests can
            // expect that name and colour on any instance's row.
            var category = Save(new Category { Name = "Test rit", Color = "#123456" });
            var evt = Save(new Event { Title = Unique(), Category = category, IsDeleted = deleted });
            // EndDate is start plus three hours: a 09:30 start ends at 12:30.
            return Save(new EventInstance { Event = evt, StartDate = start, EndDate = start.AddHours(3) });
        }

        public static Presence Presence(Member member, EventInstance instance, bool present)
        {
            // Clothes is set and Helmet and Stop keep their defaults, which is why page tests
            // expect Ja for the first two flags and Nee for the other two.
            return Save(new Presence { Member = member, EventInstance = instance, Present = present, Clothes = true });
        }

        /// <summary>A client logged in as a new user, with the given season chosen in the master's drop-down.</summary>
        public static WebFormsClient LoggedIn(bool admin, Season season = null)
        {
            var user = User(admin);
            var client = new WebFormsClient(SiteUrl);
            client.Login(user.Name, user.Password);
            // The drop-down belongs to the master page, hence its name without the content prefix;
            // with no season given the drop-down is left as the site shows it.
            if (season != null) client.ChooseSeason("ctl00$DdlSeason", season.Id);
            return client;
        }
    }
}
