/*
 * Per-member, per-season count read by GetPresenceCount; equality and hashing use only MemberId
 * and SeasonId, never Count.
 */
namespace be.evtevik.aanwezigheden.db.Model
{
    public class PresenceCount
    {
        public virtual int MemberId { get; set; }
        public virtual int SeasonId { get; set; }
        public virtual int Count { get; set; }

        public PresenceCount()
        {
        }

        // NHibernate compares composite ids (MemberId, SeasonId) by value.
        public override bool Equals(object obj)
        {
            var other = obj as PresenceCount;
            return other != null && other.MemberId == MemberId && other.SeasonId == SeasonId;
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so MemberId 1 and SeasonId 2 give 397 ^ 2 = 399.
            return MemberId * 397 ^ SeasonId;
        }
    }
}
