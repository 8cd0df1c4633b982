/*
 * Checks SellaNex's PresenceRecord and facade lists directly against the database. Each test saves
 * rows through Data, calls the code under test, and reads back through Stored or a facade list.
 * Calls tied to a season run inside Request.InSeason. Besides the presence and season rules, it
 * checks that categories come in their stored order and that the full presence list is sorted by
 * instance, then member. Each test uses its own year, so one test's rows never enter another
 * test's season.
 */
using System;
using System.Linq;
using be.evtevik.SellaNex.Database;
using be.evtevik.SellaNex.Database.Objects;
using NHibernate.Linq;
using be.evtevik.Tests;
using Xunit;

namespace be.evtevik.SellaNex.Tests
{
    /// <summary>The rules that the presences, the season filter and the facade's lists rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void UpdatePresenceRecordInsertsUpdatesKeepsAndDeletes()
        {
            var member = Data.Member();
            var instance = Data.Instance(new DateTime(2120, 1, 1));
            // PresenceId -1 marks a member without a stored row, matching what GetPresenceRecords
            // returns for such a member.
            var record = new PresenceRecord { MemberId = member.MemberId, EventInstanceId = instance.Id, PresenceId = -1 };

            // All flags false and no stored row: nothing is written.
            Update(record);
            Assert.Null(Stored(instance));

            // Setting only Present inserts a row whose other three flags are false.
            record.Present = true;
            Update(record);
            var presence = Stored(instance);
            Assert.True(presence.Present && !presence.InClubClothes && !presence.WearingHelmet && !presence.PresentOnStop);

            // With the stored id the update targets that row; an identical repeat keeps the same
            // id instead of adding a row.
            record.PresenceId = presence.PresenceId;
            record.PresentOnStop = true;
            Update(record);
            Assert.True(Stored(instance).PresentOnStop);

            Update(record);
            Assert.Equal(presence.PresenceId, Stored(instance).PresenceId);

            // Clearing the remaining flags deletes the row.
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

            // One record per member in the database, with or without a presence; the id -1 yields
            // an empty list.
            var records = new PresenceRecord().GetPresenceRecords(instance.Id);
            var withPresence = records.Single(r => r.MemberId == present.MemberId);
            // InClubClothes comes from Data.Presence; the other two flags stay false.
            Assert.True(withPresence.Present && withPresence.InClubClothes && !withPresence.WearingHelmet && !withPresence.PresentOnStop);
            Assert.Equal(presence.PresenceId, withPresence.PresenceId);
            Assert.Equal(present.Name, withPresence.Name);
            var without = records.Single(r => r.MemberId == absent.MemberId);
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
                // Both bounds are inclusive: the first day and the last second are kept, the next
                // year's first day is not; the Where ignores other tests' instances.
                Assert.Equal(new[] { first.Id, last.Id }, SVFasadeImpl.GetEventInstancesList().Select(i => i.Id).Where(new[] { first.Id, last.Id, outside.Id }.Contains));
                Assert.Equal(new[] { first.Id, last.Id }, SVFasadeImpl.GetMemberPresenceList(member.MemberId).Select(p => p.EventInstance.Id));
                // Two presences fall in the season but only one is present, so the count is 1; the
                // idle member is still listed with 0, and every count carries the season's id.
                var counts = SVFasadeImpl.GetPresenceCount();
                Assert.Equal(1, counts.Single(c => c.MemberId == member.MemberId).Count);
                Assert.Equal(0, counts.Single(c => c.MemberId == idle.MemberId).Count);
                Assert.All(counts, c => Assert.Equal(season.SeasonId, c.SeasonId));
            });
            // A session without a season yet sees every season.
            Request.InSeason(null, () => Assert.Contains(outside.Id, SVFasadeImpl.GetEventInstancesList().Select(i => i.Id)));
        }

        [Fact]
        public void CategoriesComeInTheirOrder()
        {
            // Saved out of order so the list's sort, not the insert order, decides; Clear makes
            // the facade read from the database.
            var ids = new[] { Data.Category(30), Data.Category(10), Data.Category(20) }.Select(c => c.CategoryId).ToList();
            Data.Session.Clear();
            var listed = SVFasadeImpl.GetCategoriesList().Where(c => ids.Contains(c.CategoryId)).Select(c => c.Order);
            // Of the listed categories only this test's three are kept, and they must come in
            // ascending Order.
            Assert.Equal(new[] { 10, 20, 30 }, listed);
        }

        [Fact]
        public void AllPresencesComeByEventInstanceThenMember()
        {
            var firstInstance = Data.Instance(new DateTime(2124, 1, 1));
            var secondInstance = Data.Instance(new DateTime(2124, 1, 2));
            var firstMember = Data.Member();
            var secondMember = Data.Member();
            // Presences are saved in an order that differs from the expected one, so only the
            // list's sort can produce it.
            Data.Presence(firstMember, secondInstance, true);
            Data.Presence(secondMember, firstInstance, true);
            Data.Presence(firstMember, firstInstance, false);

            var instances = new[] { firstInstance.Id, secondInstance.Id };
            var listed = SVFasadeImpl.GetPresenceList().Where(p => instances.Contains(p.EventInstance.Id))
                .Select(p => Tuple.Create(p.EventInstance.Id, p.Member.MemberId));
            // Sorted by instance first; within the first instance, the member saved first comes
            // first.
            Assert.Equal(new[] {
                Tuple.Create(firstInstance.Id, firstMember.MemberId), Tuple.Create(firstInstance.Id, secondMember.MemberId),
                Tuple.Create(secondInstance.Id, firstMember.MemberId) }, listed);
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
            // Clear drops cached entities so the query sees the committed state, and
            // SingleOrDefault fails the test if two rows exist for the instance.
            Data.Session.Clear();
            return Data.Session.Query<Presence>().SingleOrDefault(p => p.EventInstance.Id == instance.Id);
        }
    }
}
