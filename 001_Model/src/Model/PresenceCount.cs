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
    }
}
