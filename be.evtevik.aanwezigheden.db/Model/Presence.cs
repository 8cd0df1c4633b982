/*
 * Attendance row linking one Member to one EventInstance with four flags; PresenceRecord deletes
 * the row once all four are false.
 */
namespace be.evtevik.aanwezigheden.db.Model
{
    public class Presence
    {
        public virtual int Id { get; set; }
        public virtual bool Present { get; set; }
        public virtual bool Clothes { get; set; }
        public virtual bool Helmet { get; set; }
        public virtual bool Stop { get; set; }
        public virtual EventInstance EventInstance { get; set; }
        public virtual Member Member { get; set; }

        public Presence()
        {
        }
    }
}
