/*
 * Holds a presence count for one member in one season. Equals and GetHashCode use only the
 * MemberId and SeasonId pair, so two objects with different Count values for the same pair compare
 * equal.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class PresenceCount
    {
        private int _MemberId;
        private int _SeasonId;
        private int _PresenceCount;

        public virtual int MemberId
        {
            get { return _MemberId; }
            set { _MemberId = value; }
        }

        public virtual int SeasonId
        {
            get { return _SeasonId; }
            set { _SeasonId = value; }
        }

        /// <summary>
        /// Backed by a field named _PresenceCount while the property is called Count.
        /// </summary>
        public virtual int Count
        {
            get { return _PresenceCount; }
            set { _PresenceCount = value; }
        }

        // NHibernate compares composite ids (MemberId, SeasonId) by value.
        public override bool Equals(object obj)
        {
            PresenceCount other = obj as PresenceCount;
            return other != null && other.MemberId == MemberId && other.SeasonId == SeasonId;
        }

        /// <summary>
        /// Multiplication binds tighter than XOR, so MemberId 2 and SeasonId 5 give (2 * 397) ^ 5 =
        /// 794 ^ 5 = 799. The product wraps silently on overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            return MemberId * 397 ^ SeasonId;
        }
    }
}
