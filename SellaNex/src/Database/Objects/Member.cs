/*
 * Holds a member's contact details, identifiers, birth date and set of Presence rows.
 * GetPresenceRecords builds one grid row for every member returned by GetMembersList, using only
 * MemberId and Name. The set of presences is not read in the shown code.
 */
using System;
using System.Collections.Generic;
using Iesi.Collections.Generic;

namespace be.evtevik.SellaNex.Database.Objects
{
    public class Member
    {
        /// <summary>
        /// Matched against Presence.Member.MemberId in GetPresenceRecords to find a member's stored
        /// presence for an instance.
        /// </summary>
        private int _MemberId;
        private string _Name;
        private string _Street;
        /// <summary>
        /// Postal code and phone numbers are strings, so leading zeros and separators are kept as
        /// entered.
        /// </summary>
        private string _PostalCode;
        private string _City;
        private string _HomePhone;
        private string _Gsm;
        private string _WorkPhone;
        private string _Email;
        private string _AccountNumber;
        private string _FamilyInsurance;
        private string _VWBNumber;
        /// <summary>
        /// A non-nullable DateTime, so an unset value reads as DateTime.MinValue, not as empty.
        /// </summary>
        private DateTime _BirthDate;
        /// <summary>
        /// GetPresenceRecords looks up presences per instance through the facade and does not use
        /// this set.
        /// </summary>
        private ISet<Presence> _Presences;

        public virtual int MemberId
        {
            get { return _MemberId; }
            set { _MemberId = value; }
        }

        /// <summary>
        /// Copied into PresenceRecord.Name for each row of the presences list.
        /// </summary>
        public virtual string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public virtual string Street
        {
            get { return _Street; }
            set { _Street = value; }
        }

        public virtual string PostalCode
        {
            get { return _PostalCode; }
            set { _PostalCode = value; }
        }

        public virtual string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public virtual string HomePhone
        {
            get { return _HomePhone; }
            set { _HomePhone = value; }
        }

        public virtual string Gsm
        {
            get { return _Gsm; }
            set { _Gsm = value; }
        }

        public virtual string WorkPhone
        {
            get { return _WorkPhone; }
            set { _WorkPhone = value; }
        }

        public virtual string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public virtual string AccountNumber
        {
            get { return _AccountNumber; }
            set { _AccountNumber = value; }
        }

        public virtual string FamilyInsurance
        {
            get { return _FamilyInsurance; }
            set { _FamilyInsurance = value; }
        }

        public virtual string VWBNumber
        {
            get { return _VWBNumber; }
            set { _VWBNumber = value; }
        }

        public virtual DateTime BirthDate
        {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }

        public virtual ISet<Presence> Presences
        {
            get { return _Presences; }
            set { _Presences = value; }
        }
    }
}
