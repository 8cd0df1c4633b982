/*
 * Holds the account that pages read from Session["user"]. When none is present they redirect to
 * Default.aspx, and the Admin flag decides whether the presences page allows editing and saving.
 */
namespace be.evtevik.SellaNex.Database.Objects
{
    public class User
    {
        private int _UserId;
        private string _Name;
        private string _Password;
        private bool _Admin;

        public virtual int UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

        /// <summary>
        /// Written into the warning logged when a non-admin tries to save presences.
        /// </summary>
        public virtual string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public virtual string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// Read on every Aanwezigheden load to set the toolbar and grid, and again in its save
        /// handler before any row is written.
        /// </summary>
        public virtual bool Admin
        {
            get { return _Admin; }
            set { _Admin = value; }
        }
    }
}
