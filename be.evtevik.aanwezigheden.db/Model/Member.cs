/*
 * Persisted member with contact and administrative details and the set of presences recorded for
 * them. Properties are virtual and a public parameterless constructor exists so NHibernate can
 * create and proxy the entity. SVFasadeImpl.DeleteMember removes the presences before the member.
 */
using System;
using System.Collections.Generic;

namespace be.evtevik.aanwezigheden.db.Model
{
    public class Member
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Street { get; set; }
        public virtual string PostalCode { get; set; }
        public virtual string City { get; set; }
        public virtual string Phone { get; set; }
        public virtual string Gsm { get; set; }
        public virtual string WorkPhone { get; set; }
        public virtual string Email { get; set; }
        public virtual string AccountNumber { get; set; }
        public virtual string Insurance { get; set; }
        public virtual string VWBNumber { get; set; }
        public virtual DateTime BirthDate { get; set; }
        public virtual ISet<Presence> Presences { get; set; }

        public Member()
        {
        }
    }
}
