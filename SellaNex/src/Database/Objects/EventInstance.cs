/*
 * Holds one dated occurrence of an Event, with its start and end, its set of Presence rows and a
 * stored presence count. Activiteiten displays PresenceCount directly, and GetPresenceRecords
 * finds an instance's presences through the facade by id, not through the Presences set.
 */
using System;
using System.Collections.Generic;
using Iesi.Collections.Generic;

namespace be.evtevik.SellaNex.Database.Objects
{
    public class EventInstance
    {
        private int _Id;
        private DateTime _StartDate;
        private DateTime _EndDate;
        private Event _Event;
        /// <summary>
        /// An Iesi.Collections ISet, the set type that older NHibernate versions map collections
        /// to.
        /// </summary>
        private ISet<Presence> _Presences;
        private int _PresenceCount;

        /// <summary>
        /// Used in invariant form as the drop-down value and request id, and as the argument of the
        /// rows' showPresences call.
        /// </summary>
        public virtual int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public virtual DateTime StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; }
        }

        public virtual DateTime EndDate
        {
            get { return _EndDate; }
            set { _EndDate = value; }
        }

        public virtual Event Event
        {
            get { return _Event; }
            set { _Event = value; }
        }

        public virtual ISet<Presence> Presences
        {
            get { return _Presences; }
            set { _Presences = value; }
        }

        /// <summary>
        /// Kept separately from Presences, so the shown code never checks that it equals the set's
        /// size.
        /// </summary>
        public virtual int PresenceCount
        {
            get { return _PresenceCount; }
            set { _PresenceCount = value; }
        }
    }
}
