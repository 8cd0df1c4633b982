/*
 * Persisted category entity whose members are virtual so NHibernate can proxy it.
 */
namespace be.evtevik.aanwezigheden.db.Model
{
    public class Category
    {
        public virtual int Id { get; set; }
        public virtual string Color { get; set; }
        public virtual string Name { get; set; }

        public Category()
        {
        }
    }
}
