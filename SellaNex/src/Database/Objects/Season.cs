/*
 * Holds a season with a name and a start and end date. PresenceCount keys its counts by a SeasonId
 * together with a member id.
 */
using System;

namespace be.evtevik.SellaNex.Database.Objects
{
    public class Season
    {
        private int _SeasonId;
        private string _Name;
        /// <summary>
        /// Both dates are non-nullable DateTime values, so an unset bound reads as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime _StartDate;
        private DateTime _EndDate;

        /// <summary>
        /// The value that PresenceCount.SeasonId carries as half of its composite key.
        /// </summary>
        public virtual int SeasonId
        {
            get { return _SeasonId; }
            set { _SeasonId = value; }
        }

        public virtual string Name
        {
            get { return _Name; }
            set { _Name = value; }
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
    }
}
