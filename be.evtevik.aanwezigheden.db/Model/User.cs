/*
 * Persisted user looked up by name through SVFasadeImpl.GetUser, with an administrator flag.
 */
namespace be.evtevik.aanwezigheden.db.Model
{
    public class User
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Password { get; set; }
        public virtual bool IsAdmin { get; set; }

        public User()
        {
        }
    }
}
