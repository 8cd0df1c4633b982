/*
 * Gives one flat row per member for the presences grid, with methods shaped for a data source: one
 * returns the rows and one saves a single row. GetPresenceRecords merges every member with the
 * stored Presence rows of one event instance, giving all flags false and PresenceId -1 where
 * nothing is stored. UpdatePresenceRecord maps an edited row back to storage: it updates a stored
 * row whose flags changed, deletes one whose flags were all cleared, and inserts a new row only
 * when some flag is set. Both methods work only on their arguments and never on the instance's own
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace be.evtevik.SellaNex.Database.Objects
{
    public class PresenceRecord
    {
        /// <summary>
        /// The logger is named after the Aanwezigheden page, so this class's messages appear under
        /// that page's logger category.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(Aanwezigheden));

        private int _MemberId;
        private int _EventInstanceId;
        private string _Name;
        private bool _Present;
        private bool _InClubClothes;
        private bool _WearingHelmet;
        private bool _PresentOnStop;
        private int _PresenceId;

        public int MemberId
        {
            get { return _MemberId; }
            set { _MemberId = value; }
        }

        public int EventInstanceId
        {
            get { return _EventInstanceId; }
            set { _EventInstanceId = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public bool Present
        {
            get { return _Present; }
            set { _Present = value; }
        }

        public bool InClubClothes
        {
            get { return _InClubClothes; }
            set { _InClubClothes = value; }
        }

        public bool WearingHelmet
        {
            get { return _WearingHelmet; }
            set { _WearingHelmet = value; }
        }

        public bool PresentOnStop
        {
            get { return _PresentOnStop; }
            set { _PresentOnStop = value; }
        }

        public int PresenceId
        {
            get { return _PresenceId; }
            set { _PresenceId = value; }
        }

        /// <summary>
        /// A negative id, such as the drop-down's "-1" placeholder, returns an empty list without
        /// querying. For example, three members with a stored presence only for the second give
        /// three rows: the first and third have all flags false and PresenceId -1, and the second
        /// copies its stored flags and id.
        /// </summary>
        public IList<PresenceRecord> GetPresenceRecords(int eventInstanceId)
        {
            try
            {
                Log.Debug("Building presences list for event instance id " + eventInstanceId);

                IList<PresenceRecord> presences = new List<PresenceRecord>();

                /* Build list with members which are or have been part of the club.
                 * For those doing activities in 'this' event, show their current state, and add it to the returned collection.
                 */
                if (eventInstanceId > -1)
                {
                    IList<Member> members = Database.SVFasadeImpl.GetMembersList();
                    IList<Presence> presentList = Database.SVFasadeImpl.GetPresenceList(eventInstanceId);

                    foreach (Member member in members)
                    {
                        //Get the presences record of this member, if there is one.
                        Presence p = presentList.SingleOrDefault(p2 => p2.Member.MemberId == member.MemberId);

                        PresenceRecord presence = new PresenceRecord
                                                      {
                                                          MemberId = member.MemberId,
                                                          Name = member.Name,
                                                          EventInstanceId = eventInstanceId
                                                      };

                        if (p == null)
                        {
                            //No presences record. Empty fields.
                            presence.Present = false;
                            presence.InClubClothes = false;
                            presence.WearingHelmet = false;
                            presence.PresentOnStop = false;
                            // UpdatePresenceRecord treats any PresenceId of zero or less as not
                            // yet stored, so -1 routes the row to the insert branch.
                            presence.PresenceId = -1;
                        }
                        else
                        {
                            //Get the presences record properties
                            presence.Present = p.Present;
                            presence.InClubClothes = p.InClubClothes;
                            presence.WearingHelmet = p.WearingHelmet;
                            presence.PresentOnStop = p.PresentOnStop;
                            presence.PresenceId = p.PresenceId;
                        }

                        presences.Add(presence);
                    }
                }
                return presences;
            }
            catch (Exception ex)
            {
                Log.Error("Aanwezigheden.aspx -> Could not build presence list.", ex);
                // A bare throw rethrows the same exception to the caller after logging, keeping
                // its stack trace.
                throw;
            }
        }

        /// <summary>
        /// For example, PresenceId 12 with all flags cleared deletes row 12, and PresenceId 12 with
        /// flags equal to the stored ones writes nothing. PresenceId -1 with only Present set
        /// inserts a new row, while PresenceId -1 with no flags set does nothing.
        /// </summary>
        public void UpdatePresenceRecord(PresenceRecord presence)
        {
            Log.Debug("PresenceRecord.cs -> Saving record. event: " + presence.EventInstanceId + ", member: " + presence.MemberId + ", presence id: " + presence.PresenceId);
            // Branches on stored or not stored first, then on whether any of the four flags is
            // set.
            if (presence.PresenceId > 0)
            {
                //A record exists, so it has to be updated or removed
                if (presence.Present || presence.InClubClothes || presence.WearingHelmet || presence.PresentOnStop)
                {
                    //any of the options, update record.
                    Presence pres = Database.SVFasadeImpl.GetPresence(presence.PresenceId);
                    //Check for changes in the object
                    if (pres.Present != presence.Present || pres.InClubClothes != presence.InClubClothes || pres.WearingHelmet != presence.WearingHelmet || pres.PresentOnStop != presence.PresentOnStop)
                    {
                        // Copies the flags onto the loaded entity and writes it only when at least
                        // one flag differs, so unchanged rows cause no UpdatePresence call.
                        pres.Present = presence.Present;
                        pres.InClubClothes = presence.InClubClothes;
                        pres.WearingHelmet = presence.WearingHelmet;
                        pres.PresentOnStop = presence.PresentOnStop;
                        Database.SVFasadeImpl.UpdatePresence(pres);
                        Log.Debug("PresencesRecord.cs -> Updated presence. id: " + pres.PresenceId);
                    }
                }
                else
                {
                    //No options, delete record.
                    Database.SVFasadeImpl.DeletePresence(presence.PresenceId);
                    Log.Debug("PresencesRecord.cs -> Deleted presence. id: " + presence.PresenceId);
                }
            }
            else
            {
                //No record exists yet.  So only insert it if it will contain data.
                if (presence.Present || presence.InClubClothes || presence.WearingHelmet || presence.PresentOnStop)
                {
                    //insert
                    Presence pres = new Presence
                                    {
                                        Member = Database.SVFasadeImpl.GetMember(presence.MemberId),
                                        EventInstance = Database.SVFasadeImpl.GetEventInstance(presence.EventInstanceId),
                                        Present = presence.Present,
                                        InClubClothes = presence.InClubClothes,
                                        WearingHelmet = presence.WearingHelmet,
                                        PresentOnStop = presence.PresentOnStop
                                    };
                    // The returned object replaces pres and is used only to log the new
                    // PresenceId.
                    pres = Database.SVFasadeImpl.InsertPresence(pres);
                    Log.Debug("PresencesRecord.cs -> Inserted presence. id: " + pres.PresenceId);
                }
            }
        }
    }
}
