/*
 * Stores one attendance row linking a Member to an EventInstance, with four flags.
 * PresenceRecord.UpdatePresenceRecord only keeps a stored row while at least one flag is true:
 * clearing every flag deletes it, and an all-false new row is never inserted.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class Presence
    {
        /// <summary>
        /// PresenceRecord uses -1 for an attendance that is not stored yet, and treats only ids
        /// above zero as an existing row.
        /// </summary>
        private int _PresenceId;
        private bool _Present;
        private bool _InClubClothes;
        private bool _WearingHelmet;
        private bool _PresentOnStop;
        /// <summary>
        /// GetPresenceRecords reads Member.MemberId on every row of an instance's list, so a row
        /// without a member would make that lookup throw.
        /// </summary>
        private EventInstance _EventInstance;
        private Member _Member;

        public virtual int PresenceId
        {
            get { return _PresenceId; }
            set { _PresenceId = value; }
        }

        public virtual bool Present
        {
            get { return _Present; }
            set { _Present = value; }
        }

        public virtual bool InClubClothes
        {
            get { return _InClubClothes; }
            set { _InClubClothes = value; }
        }

        public virtual bool WearingHelmet
        {
            get { return _WearingHelmet; }
            set { _WearingHelmet = value; }
        }

        public virtual bool PresentOnStop
        {
            get { return _PresentOnStop; }
            set { _PresentOnStop = value; }
        }

        public virtual EventInstance EventInstance
        {
            get { return _EventInstance; }
            set { _EventInstance = value; }
        }

        public virtual Member Member
        {
            get { return _Member; }
            set { _Member = value; }
        }
    }
}
