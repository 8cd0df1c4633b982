/*
 * Persisted season whose StartDate and EndDate bound the inclusive date filters of the
 * season-based queries in SVFasadeImpl.
 */
using System;

namespace be.evtevik.aanwezigheden.db.Model
{
    public class Season
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public Season()
        {
        }
    }
}
