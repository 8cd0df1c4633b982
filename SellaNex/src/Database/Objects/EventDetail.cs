/*
 * Holds the summary text that pages reach through Event. They HtmlEncode it before writing it into
 * raw label or cell HTML.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class EventDetail
    {
        private int _EventDetailId;
        private int _EventDetailState;
        private string _Summary;

        public virtual int EventDetailId
        {
            get { return _EventDetailId; }
            set { _EventDetailId = value; }
        }

        public virtual int EventDetailState
        {
            get { return _EventDetailState; }
            set { _EventDetailState = value; }
        }

        /// <summary>
        /// Shown after the start date in the presence page's drop-down and as the bold heading of
        /// the selected instance.
        /// </summary>
        public virtual string Summary
        {
            get { return _Summary; }
            set { _Summary = value; }
        }
    }
}
