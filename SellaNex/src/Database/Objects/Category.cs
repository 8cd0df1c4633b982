/*
 * Holds a category with an id, colour, name and order value. Its members are virtual so NHibernate
 * can build lazy-loading proxies. The pages HtmlEncode the name for display and use the colour as
 * a CSS colour value.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class Category
    {
        private int _CategoryId;
        private string _Color;
        private string _Name;
        private int _Order;

        public virtual int CategoryId
        {
            get { return _CategoryId; }
            set { _CategoryId = value; }
        }

        /// <summary>
        /// Used both in an inline style attribute and through ColorTranslator.FromHtml in
        /// Activiteiten, so it must be a colour string that both accept.
        /// </summary>
        public virtual string Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        public virtual string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public virtual int Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
    }
}
