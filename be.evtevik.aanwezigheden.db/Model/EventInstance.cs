/*
 * One dated occurrence of an Event. StartDate is what season filters compare against, and
 * Presences holds the attendance rows recorded for it.
 */
using System;
using System.Collections.Generic;

namespace be.evtevik.aanwezigheden.db.Model
{
    public class EventInstance
    {
        public virtual int Id { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual Event Event { get; set; }
        public virtual ISet<Presence> Presences { get; set; }
        public virtual int PresenceCount { get; set; }

        public EventInstance()
        {
        }
    }
}
