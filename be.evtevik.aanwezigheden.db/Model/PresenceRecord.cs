/*
 * Flat row for an attendance grid holding one member's four flags for one event instance, plus the
 * stored Presence id or -1. GetPresenceRecords merges the full member list with an instance's
 * stored presences, so every member gets a row. UpdatePresenceRecord maps an edited row back onto
 * Presence entities by updating, deleting or inserting. All data access goes through SVFasadeImpl,
 * so both methods work on the request's NHibernate session and rely on its flush to persist
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using be.evtevik.aanwezigheden.db.Fasade;
using log4net;

namespace be.evtevik.aanwezigheden.db.Model
{
    public class PresenceRecord
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public int MemberId { get; set; }
        public int EventInstanceId { get; set; }
        public string Name { get; set; }
        public bool Present { get; set; }
        public bool InClubClothes { get; set; }
        public bool WearingHelmet { get; set; }
        public bool PresentOnStop { get; set; }
        public int PresenceId { get; set; }

        /// <summary>
        /// Returns an empty list for any id below 0; otherwise it returns one record per member, in
        /// member name order.
        /// </summary>
        public IList<PresenceRecord> GetPresenceRecords(int eventInstanceId)
        {
            try
            {
                Log.Debug("Building presences list for event instance id " + eventInstanceId);

                IList<PresenceRecord> records = new List<PresenceRecord>();

                if (eventInstanceId > -1)
                {
                    IList<Member> members = SVFasadeImpl.GetMembersList();
                    IList<Presence> presences = SVFasadeImpl.GetPresenceList(eventInstanceId);

                    foreach (var member in members)
                    {
                        // SingleOrDefault expects at most one presence per member for the instance
                        // and throws if there are more. For example, take members 1 and 2 and one
                        // stored presence with id 7 for member 2 with Present true. Member 1 gets
                        // a row with all flags false and PresenceId -1, and member 2 gets a row
                        // with Present true and PresenceId 7.
                        Presence presence = presences.SingleOrDefault(p => p.Member.Id == member.Id);
                        PresenceRecord record = new PresenceRecord { MemberId = member.Id, Name = member.Name, EventInstanceId = eventInstanceId };

                        if (presence == null)
                        {
                            record.Present = false;
                            record.InClubClothes = false;
                            record.WearingHelmet = false;
                            record.PresentOnStop = false;
                            record.PresenceId = -1;
                        }
                        else
                        {
                            record.Present = presence.Present;
                            record.InClubClothes = presence.Clothes;
                            record.WearingHelmet = presence.Helmet;
                            record.PresentOnStop = presence.Stop;
                            record.PresenceId = presence.Id;
                        }

                        records.Add(record);
                    }
                }

                return records;
            }
            catch (Exception ex)
            {
                Log.Error("Aanwezigheden.aspx -> Could not build presence list.", ex);
                // Rethrows the original exception with its stack after logging.
                throw;
            }
        }

        public void UpdatePresenceRecord(PresenceRecord presence)
        {
            Log.Debug("PresenceRecord.cs -> Saving record. event: " + presence.EventInstanceId + ", member: "
                + presence.MemberId + ", presence id: " + presence.PresenceId);

            // A PresenceId of 0 or -1 counts as no stored presence.
            if (presence.PresenceId > 0)
            {
                // It's an existing user. Update the presence record but keep the id.
                if (presence.Present || presence.InClubClothes || presence.WearingHelmet || presence.PresentOnStop)
                {
                    var existingPresence = SVFasadeImpl.GetPresence(presence.PresenceId);

                    // When nothing changed, returns without calling UpdatePresence.
                    if (existingPresence.Present == presence.Present && existingPresence.Clothes == presence.InClubClothes
                   && existingPresence.Helmet == presence.WearingHelmet && existingPresence.Stop == presence.PresentOnStop)
                    {
                        return;
                    }

                    existingPresence.Present = presence.Present;
                    existingPresence.Clothes = presence.InClubClothes;
                    existingPresence.Helmet = presence.WearingHelmet;
                    existingPresence.Stop = presence.PresentOnStop;

                    SVFasadeImpl.UpdatePresence(existingPresence);
                    Log.Debug("PresencesRecord.cs -> Updated presence. id: " + existingPresence.Id);
                }
                else
                {
                    // Clearing all four flags on a stored presence removes its row instead of
                    // keeping an all-false one.
                    SVFasadeImpl.DeletePresence(presence.PresenceId);
                    Log.Debug("PresencesRecord.cs -> Deleted presence. id: " + presence.PresenceId);
                }

            }
            else
            {
                // It's a new user. Create a presence record.
                if (presence.Present || presence.InClubClothes || presence.WearingHelmet || presence.PresentOnStop)
                {
                    // Member and event instance are loaded by id first, so an unknown id throws
                    // before the insert; when all flags are false, nothing is inserted.
                    Presence p = SVFasadeImpl.InsertPresence(new Presence
                    {
                        Member = SVFasadeImpl.GetMember(presence.MemberId),
                        EventInstance = SVFasadeImpl.GetEventInstance(presence.EventInstanceId),
                        Present = presence.Present,
                        Clothes = presence.InClubClothes,
                        Helmet = presence.WearingHelmet,
                        Stop = presence.PresentOnStop
                    });

                    // p is the object passed to InsertPresence, with its id set by Save.
                    Log.Debug("PresencesRecord.cs -> Inserted presence. id: " + p.Id);
                }
            }
        }
    }
}
