/*
 * Persisted event with its scheduled instances and its category. IsDeleted is a flag that the
 * instance and presence queries in SVFasadeImpl filter out.
 */
using System.Collections.Generic;

namespace be.evtevik.aanwezigheden.db.Model
{
    public class Event
    {
        public virtual int Id { get; set; }
        public virtual int CategoryId { get; set; }
        public virtual string Title { get; set; }
        public virtual string Description { get; set; }
        public virtual string Location { get; set; }
        public virtual string Contact { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual ISet<EventInstance> EventInstances { get; set; }
        public virtual Category Category { get; set; }

        public Event()
        {
        }
    }
}
