/*
 * Links an EventDetail, which holds the summary text, to a Category. The pages reach both through
 * EventInstance.Event when they render lists and headings.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class Event
    {
        private int _EventId;
        private int _EventState;
        private EventDetail _EventDetail;
        private Category _Category;

        public virtual int EventId
        {
            get { return _EventId; }
            set { _EventId = value; }
        }

        public virtual int EventState
        {
            get { return _EventState; }
            set { _EventState = value; }
        }

        /// <summary>
        /// The pages read EventDetail.Summary and Category.Name without null checks, so a missing
        /// reference makes their list building fall into its catch.
        /// </summary>
        public virtual EventDetail EventDetail
        {
            get { return _EventDetail; }
            set { _EventDetail = value; }
        }

        public virtual Category Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
    }
}
