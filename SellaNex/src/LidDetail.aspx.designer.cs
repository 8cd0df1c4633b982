namespace be.evtevik.SellaNex
{
    public partial class LidDetail
    {
        protected global::System.Web.UI.WebControls.LinkButton lbtnContinueDelete;
        protected global::System.Web.UI.WebControls.Label lblHeading;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Menu mnuToolbar;
        protected global::System.Web.UI.WebControls.Panel pnlMemberInfo;
        protected global::System.Web.UI.WebControls.Label lblMemberId;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtStreet;
        protected global::System.Web.UI.WebControls.TextBox txtPostalcode;
        protected global::System.Web.UI.WebControls.TextBox txtCity;
        protected global::System.Web.UI.WebControls.TextBox txtHomePhone;
        protected global::System.Web.UI.WebControls.TextBox txtGsm;
        protected global::System.Web.UI.WebControls.TextBox txtWorkPhone;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.TextBox txtAccount;
        protected global::System.Web.UI.WebControls.TextBox txtFamilyInsurance;
        protected global::System.Web.UI.WebControls.TextBox txtVWBNumber;
        protected global::System.Web.UI.WebControls.TextBox txtBirthDate;
        protected global::System.Web.UI.WebControls.Label lblPresences;
        protected global::System.Web.UI.WebControls.Table tblPresences;
    }
}
