/*
 * Checks the facade and PresenceRecord directly against the database, without HTTP. Each test
 * saves its rows through Data, calls the code under test, and reads the result back through Stored
 * or one of the facade's lists. Calls that depend on the season run inside Request.InSeason. Each
 * test uses a year of its own, so one test's instances never fall into another test's season.
 */
using System;
using System.Linq;
using be.evtevik.aanwezigheden.db.Fasade;
using be.evtevik.aanwezigheden.db.Model;
using NHibernate.Linq;
using be.evtevik.Tests;
using Xunit;

namespace be.evtevik.aanwezigheden.Tests
{
    /// <summary>The rules that the presences and the season and deleted-event filters rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void UpdatePresenceRecordInsertsUpdatesKeepsAndDeletes()
        {
            var member = Data.Member();
            var instance = Data.Instance(new DateTime(2120, 1, 1));
            // PresenceId -1 marks a member without a stored presence, the same value
            // GetPresenceRecords gives such a member.
            var record = new PresenceRecord { MemberId = member.Id, EventInstanceId = instance.Id, PresenceId = -1 };

            // With every flag false and no stored row, the update writes nothing.
            Update(record);
            Assert.Null(Stored(instance));

            // Setting only Present inserts a row whose other three flags are false.
            record.Present = true;
            Update(record);
            var presence = Stored(instance);
            Assert.True(presence.Present && !presence.Clothes && !presence.Helmet && !presence.Stop);

            // Once the record carries the stored id, the update changes that row; a second
            // identical update keeps the same id instead of adding a row.
            record.PresenceId = presence.Id;
            record.PresentOnStop = true;
            Update(record);
            Assert.True(Stored(instance).Stop);

            Update(record);
            Assert.Equal(presence.Id, Stored(instance).Id);

            // Clearing the last flags that are set deletes the row.
            record.Present = record.PresentOnStop = false;
            Update(record);
            Assert.Null(Stored(instance));
        }

        [Fact]
        public void GetPresenceRecordsListsEveryMemberWithItsPresence()
        {
            var instance = Data.Instance(new DateTime(2121, 1, 1));
            var present = Data.Member();
            var absent = Data.Member();
            var presence = Data.Presence(present, instance, true);

            // The list holds one record per member in the database, not only the members with a
            // presence; an unknown instance id gives an empty list.
            var records = new PresenceRecord().GetPresenceRecords(instance.Id);
            var withPresence = records.Single(r => r.MemberId == present.Id);
            // InClubClothes is true only because Data.Presence sets Clothes; the other two flags
            // stay false.
            Assert.True(withPresence.Present && withPresence.InClubClothes && !withPresence.WearingHelmet && !withPresence.PresentOnStop);
            Assert.Equal(presence.Id, withPresence.PresenceId);
            Assert.Equal(present.Name, withPresence.Name);
            var without = records.Single(r => r.MemberId == absent.Id);
            Assert.Equal(-1, without.PresenceId);
            Assert.False(without.Present || without.InClubClothes || without.WearingHelmet || without.PresentOnStop);
            Assert.All(records, r => Assert.Equal(instance.Id, r.EventInstanceId));
            Assert.Equal(Data.Session.Query<Member>().Count(), records.Count);
            Assert.Empty(new PresenceRecord().GetPresenceRecords(-1));
        }

        [Fact]
        public void SeasonFilterKeepsTheSeasonsInstancesPresencesAndCounts()
        {
            var season = Data.Season(2122);
            var member = Data.Member();
            var idle = Data.Member();
            var first = Data.Instance(new DateTime(2122, 1, 1));
            var last = Data.Instance(new DateTime(2122, 12, 31, 23, 59, 59));
            var outside = Data.Instance(new DateTime(2123, 1, 1));
            Data.Presence(member, first, true);
            Data.Presence(member, last, false);
            Data.Presence(member, outside, true);

            Request.InSeason(season, () =>
            {
                // Both bounds are inclusive: the season's first day and last second are kept, and
                // the next year's first day is not. The Where keeps only this test's three
                // instances, since other rows can exist.
                Assert.Equal(new[] { first.Id, last.Id }, SVFasadeImpl.GetEventInstancesList().Select(i => i.Id).Where(new[] { first.Id, last.Id, outside.Id }.Contains));
                Assert.Equal(new[] { first.Id, last.Id }, SVFasadeImpl.GetMemberPresenceList(member.Id).Select(p => p.EventInstance.Id));
                // The member has two presences in the season but only one with Present set, so the
                // count is 1; a member with none still appears with 0.
                var counts = SVFasadeImpl.GetPresenceCount();
                Assert.Equal(1, counts.Single(c => c.MemberId == member.Id).Count);
                Assert.Equal(0, counts.Single(c => c.MemberId == idle.Id).Count);
                Assert.All(counts, c => Assert.Equal(season.Id, c.SeasonId));
            });
            // A session without a season yet sees every season.
            Request.InSeason(null, () => Assert.Contains(outside.Id, SVFasadeImpl.GetEventInstancesList().Select(i => i.Id)));
        }

        [Fact]
        public void DeletedEventsAreLeftOut()
        {
            var season = Data.Season(2124);
            // The deleted flag sits on the event, so both its instance and the presence on it must
            // drop out.
            var deleted = Data.Instance(new DateTime(2124, 5, 5), true);
            var kept = Data.Instance(new DateTime(2124, 5, 6));
            Data.Presence(Data.Member(), deleted, true);

            Request.InSeason(season, () =>
            {
                var ids = SVFasadeImpl.GetEventInstancesList().Select(i => i.Id).ToList();
                Assert.Contains(kept.Id, ids);
                Assert.DoesNotContain(deleted.Id, ids);
                Assert.Empty(SVFasadeImpl.GetPresenceList(deleted.Id));
            });
        }

        private static void Update(PresenceRecord record)
        {
            // The facade's transaction wraps the update and is committed before Stored reads the
            // result.
            using (var tx = SVFasadeImpl.BeginTransaction())
            {
                new PresenceRecord().UpdatePresenceRecord(record);
                tx.Commit();
            }
        }

        private static Presence Stored(EventInstance instance)
        {
            // Clear drops cached entities so the query sees what was committed; SingleOrDefault
            // also fails the test if the instance has two rows.
            Data.Session.Clear();
            return Data.Session.Query<Presence>().SingleOrDefault(p => p.EventInstance.Id == instance.Id);
        }
    }
}
