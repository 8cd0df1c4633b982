/*
 * Drives the site's pages over HTTP with WebFormsClient. Each test logs in, posts back forms, and
 * reads rows and fields from the returned HTML. Each test saves its rows through Data first. It
 * then checks both what an admin can do and what a plain user or an anonymous client is refused.
 * Pages tied to a season are checked against rows placed inside and outside a season of the test's
 * own year, so the season chosen in the master page's drop-down decides what appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using be.evtevik.aanwezigheden.db.Model;
using be.evtevik.Tests;
using NHibernate.Linq;
using Xunit;

namespace be.evtevik.aanwezigheden.Tests
{
    /// <summary>The pages used as a user would, over HTTP against the app as start.sh runs it.</summary>
    public class SiteTests
    {
        /// <summary>
        /// Prefix of the fields inside the pages' content; the master page's own controls, such as
        /// the season drop-down and the logout button, are named with ctl00$ alone.
        /// </summary>
        private const string M = WebFormsClient.Main;

        [Fact]
        public void LoginLandsOnLedenOrShowsTheError()
        {
            var user = Data.User(false);
            var client = new WebFormsClient(Data.SiteUrl);
            // A wrong password keeps the client on the login page with the error shown.
            client.Login(user.Name, "fout");
            Assert.Equal("Default.aspx", client.Page);
            Assert.Contains("Gebruikersnaam of paswoord incorrect.", client.Html);
            client.Login(user.Name, user.Password);
            Assert.Equal("leden.aspx", client.Page);
        }

        [Fact]
        public void LogoutClearsTheSession()
        {
            var client = Data.LoggedIn(false);
            client.PostBack("ctl00$BtnLogout");
            Assert.Equal("Default.aspx", client.Page);
            Assert.Contains(M + "txtUsername", client.Html);
            // After logout, asking for a protected page sends the client back to the login page.
            client.Get("leden.aspx");
            Assert.Equal("Default.aspx", client.Page);
        }

        [Fact]
        public void ChosenSeasonStaysInTheSession()
        {
            var older = Data.Season(2101);
            var newer = Data.Season(2102);
            var client = Data.LoggedIn(false);
            var seasons = client.Options("ctl00$DdlSeason");
            // Newer seasons are listed before older ones.
            Assert.True(seasons.IndexOf(newer.Id.ToString()) < seasons.IndexOf(older.Id.ToString()));
            client.ChooseSeason("ctl00$DdlSeason", older.Id);
            // A plain GET of another page must still show the chosen season, so the choice lives
            // in the session and not only in the posted form.
            client.Get("Activiteiten.aspx");
            Assert.Equal(older.Id.ToString(), client.Fields()["ctl00$DdlSeason"]);
        }

        [Fact]
        public void MembersListShowsPresencesInTheSeason()
        {
            var season = Data.Season(2103);
            var member = Data.Member();
            // Angle brackets in the street must come back as the same text in the cell.
            member.Street = "Kerkstraat 1 <bus 2>";
            Data.Save(member);
            // Two presences fall in the season and only one is present; the third lies in the next
            // year, so the first cell counts 1.
            Data.Presence(member, Data.Instance(new DateTime(2103, 5, 1)), true);
            Data.Presence(member, Data.Instance(new DateTime(2103, 6, 1)), false);
            Data.Presence(member, Data.Instance(new DateTime(2104, 5, 1)), true);

            var admin = Data.LoggedIn(true, season);
            admin.Get("leden.aspx");
            var row = admin.Row("showDetail(" + member.Id + ")");
            // Admin row: count, VWB number, name, birth date as dd/MM/yyyy, e-mail and street,
            // then city, account number and insurance, with empty cells between them.
            Assert.Equal(new[] { "1", "12345678", member.Name, "05/04/1980", "lid@example.be", "Kerkstraat 1 <bus 2>", "", "Gent", "", "", "", "BE68 5390 0754 7034", "FAM-1" },
                WebFormsClient.Cells(row));
            Assert.Contains("LidDetail.aspx?mode=new", admin.Html);

            var user = Data.LoggedIn(false, season);
            user.Get("leden.aspx");
            // A plain user sees the same row with two cells fewer and gets no link to add a
            // member.
            Assert.Equal(11, WebFormsClient.Cells(user.Row("showDetail(" + member.Id + ")")).Count);
            Assert.DoesNotContain("LidDetail.aspx?mode=new", user.Html);

            var anonymous = new WebFormsClient(Data.SiteUrl);
            anonymous.Get("leden.aspx");
            // An anonymous client is sent back to the login page.
            Assert.Equal("Default.aspx", anonymous.Page);
        }

        [Fact]
        public void NewMemberIsCheckedAndInserted()
        {
            var admin = Data.LoggedIn(true);
            admin.Get("LidDetail.aspx?mode=new");
            var name = Data.Unique();
            var input = new Dictionary<string, string> { { M + "txtName", name }, { M + "txtEmail", "" } };
            // Each row holds a field, a bad value and the expected message. The input dictionary
            // carries over between rounds, so once the postal code is wrong it stays wrong. The
            // two birth-date rounds still get their own messages, so the birth date is checked
            // before the save that the postal code makes fail.
            foreach (var mistake in new[] {
                new[] { "txtEmail", "", "Gelieve een email adres op te geven." },
                new[] { "txtVWBNumber", "1234", "Ongeldig VWB-nummer." },
                new[] { "txtPostalcode", "B-9000 Gent", "Er is een fout opgetreden bij het opslaan van het lid. Gelieve de beheerder te contacteren als deze fout opnieuw voorkomt." },
                new[] { "txtBirthDate", "1/2/1990", "Ongeldige geboortedatum." },
                new[] { "txtBirthDate", "31/02/1990", "Ongeldige geboortedatum. Gelieve het volgende formaat te gebruiken DD/MM/YYYY." } })
            {
                // Reset every round because the first round blanks the e-mail.
                input[M + "txtEmail"] = "nieuw@example.be";
                input[M + "txtVWBNumber"] = "87654321";
                input[M + mistake[0]] = mistake[1];
                // Toolbar argument 0 is the item these tests post to save.
                admin.PostBack(M + "mnuToolbar", "0", input);
                // The angle brackets make the message match only as the whole text of an element.
                Assert.Contains(">" + mistake[2] + "<", admin.Html);
            }
            // With both remaining mistakes fixed, the save goes through and the date is stored as
            // 28 February.
            input[M + "txtBirthDate"] = "28/02/1990";
            input[M + "txtPostalcode"] = "9000";
            admin.PostBack(M + "mnuToolbar", "0", input);
            Assert.Equal("leden.aspx", admin.Page);
            Assert.Equal(new DateTime(1990, 2, 28), Data.Session.Query<Member>().Single(m => m.Name == name).BirthDate);

            var user = Data.LoggedIn(false);
            user.Get("LidDetail.aspx?mode=new");
            // A plain user asking for the new-member form lands on the members list.
            Assert.Equal("leden.aspx", user.Page);
        }

        [Fact]
        public void EditMemberShowsItsPresencesAndSaves()
        {
            var season = Data.Season(2105);
            var member = Data.Member();
            var instance = Data.Instance(new DateTime(2105, 3, 4, 9, 0, 0));
            Data.Presence(member, instance, true);
            Data.Presence(member, Data.Instance(new DateTime(2106, 3, 4)), true);

            var admin = Data.LoggedIn(true, season);
            admin.Get("LidDetail.aspx?mode=edit&id=" + member.Id);
            Assert.Equal(member.Name, admin.Fields()[M + "txtName"]);
            // Only the presence in the chosen season is counted and listed.
            Assert.Contains("Aanwezigheden (1)", admin.Html);
            Assert.NotNull(admin.Row(">Datum<"));
            // The date in full Dutch form, the title and category, then the four flags: the two
            // that Data.Presence sets read Ja, and the two it leaves read Nee.
            Assert.Equal(new[] { "woensdag 4 maart 2105", instance.Event.Title, "Test rit", "Ja", "Ja", "Nee", "Nee" },
                WebFormsClient.Cells(admin.Row(instance.Event.Title)));
            // A postal code with letters makes the save fail with the general error; the next
            // post, with a valid code, saves the city.
            admin.PostBack(M + "mnuToolbar", "0", new Dictionary<string, string> { { M + "txtPostalcode", "B-9000 Gent" } });
            Assert.Contains("Er is een fout opgetreden bij het opslaan van het lid.", admin.Html);
            admin.PostBack(M + "mnuToolbar", "0", new Dictionary<string, string> { { M + "txtCity", "Brugge" }, { M + "txtPostalcode", "9000" } });
            Assert.Equal("leden.aspx", admin.Page);
            // Clear so that Get reads the committed row rather than the cached member.
            Data.Session.Clear();
            Assert.Equal("Brugge", Data.Session.Get<Member>(member.Id).City);

            var user = Data.LoggedIn(false, season);
            user.Get("LidDetail.aspx?mode=edit&id=" + member.Id);
            // A plain user gets no save or delete controls, and the account field is a password
            // input while the number itself is absent from the HTML.
            Assert.DoesNotContain("Opslaan", user.Html);
            Assert.DoesNotContain("showDeleteConfirmation(true)", user.Html);
            Assert.Contains("type=\"password\" name=\"" + M + "txtAccount\"", user.Html);
            Assert.DoesNotContain(member.AccountNumber, user.Html);
        }

        [Fact]
        public void DeleteMemberRemovesItsPresences()
        {
            var member = Data.Member();
            Data.Presence(member, Data.Instance(new DateTime(2107, 1, 1)), true);
            Data.Presence(member, Data.Instance(new DateTime(2107, 2, 1)), false);
            var admin = Data.LoggedIn(true);
            var user = Data.LoggedIn(false);
            user.Get("LidDetail.aspx?mode=edit&id=" + member.Id);
            // A plain user's attempt to confirm the delete leaves the member in place.
            user.PostBack(M + "lbtnContinueDelete");
            Data.Session.Clear();
            Assert.NotNull(Data.Session.Get<Member>(member.Id));
            admin.Get("LidDetail.aspx?mode=edit&id=" + member.Id);
            Assert.Contains("showDeleteConfirmation(true)", admin.Html);
            admin.PostBack(M + "lbtnContinueDelete");
            Assert.Equal("leden.aspx", admin.Page);
            Data.Session.Clear();
            Assert.Null(Data.Session.Get<Member>(member.Id));
            // Deleting the member also removes both of its presences.
            Assert.Empty(Data.Session.Query<Presence>().Where(p => p.Member.Id == member.Id).ToList());
        }

        [Fact]
        public void ActivitiesOfTheSeasonWithoutDeletedEvents()
        {
            var season = Data.Season(2108);
            var instance = Data.Instance(new DateTime(2108, 7, 8, 9, 30, 0));
            // The appended text puts angle brackets into the title, which the row must show as
            // text.
            instance.Event.Title += " <Gent>";
            Data.Save(instance.Event);
            Data.Presence(Data.Member(), instance, true);
            Data.Presence(Data.Member(), instance, false);
            var deleted = Data.Instance(new DateTime(2108, 7, 9), true);
            var otherSeason = Data.Instance(new DateTime(2109, 7, 8));

            var client = Data.LoggedIn(false, season);
            client.Get("Activiteiten.aspx");
            var row = client.Row("showPresences(" + instance.Id + ")");
            // The count is 1 of the two presences; start and end follow as dd/MM/yyyy HH:mm, the
            // end three hours later, then the category.
            Assert.Equal(new[] { "1", instance.Event.Title, "08/07/2108 09:30", "08/07/2108 12:30", "Test rit" }, WebFormsClient.Cells(row));
            // The category colour reaches the row as an inline style.
            Assert.Contains("color:#123456", row);
            Assert.DoesNotContain(deleted.Event.Title, client.Html);
            Assert.DoesNotContain(otherSeason.Event.Title, client.Html);
        }

        [Fact]
        public void PresencesAreSavedForEveryMember()
        {
            var season = Data.Season(2110);
            var instance = Data.Instance(new DateTime(2110, 2, 3));
            var absent = Data.Member();
            var present = Data.Member();
            Data.Presence(present, instance, true);
            instance.Event.Title += " <Gent>";
            Data.Save(instance.Event);
            var anonymous = new WebFormsClient(Data.SiteUrl);
            anonymous.Get("Default.aspx");
            // An anonymous client can choose a season on the login page, but the presence page
            // must still not show the present member.
            anonymous.ChooseSeason("ctl00$DdlSeason", season.Id);
            Assert.DoesNotContain(present.Name, anonymous.Unfollowed("Aanwezigheden.aspx?id=" + instance.Id));

            var admin = Data.LoggedIn(true, season);
            admin.Get("Aanwezigheden.aspx?id=" + instance.Id);
            // The list box selects the instance given in the query string.
            Assert.Equal(instance.Id.ToString(), admin.Fields()[M + "lbEventInstance"]);
            // The title, brackets included, appears HTML-encoded inside the bold tag.
            Assert.Contains("<b>" + WebUtility.HtmlEncode(instance.Event.Title) + "</b>", admin.Html);
            // Each row's check boxes share a name prefix; CheckBoxName takes it from the row's
            // cbPresent box.
            var absentRow = CheckBoxName(admin.Row(">" + absent.Name + "<"));
            var presentRow = CheckBoxName(admin.Row(">" + present.Name + "<"));
            // The absent member gets Present and Helmet; the present member's Present and clothes
            // boxes are posted as null, leaving that row with no flag set.
            admin.PostBack(M + "mnuToolbar", "0", new Dictionary<string, string> {
                { absentRow + "cbPresent", "on" }, { absentRow + "cbWearingHelmet", "on" },
                { presentRow + "cbPresent", null }, { presentRow + "cbInClubClothes", null } });
            Assert.Contains("De wijzigingen zijn opgeslagen.", admin.Html);

            Data.Session.Clear();
            var saved = Data.Session.Query<Presence>().Where(p => p.EventInstance.Id == instance.Id).ToList();
            // Only the formerly absent member keeps a row; the other member's row, with every flag
            // off, is gone.
            Assert.Equal(absent.Id, saved.Single().Member.Id);
            Assert.True(saved[0].Present && saved[0].Helmet && !saved[0].Clothes && !saved[0].Stop);
            // A presence removed behind the page's back fails its row; the others are saved and the warning stays.
            Data.Session.Delete(saved[0]);
            Data.Session.Flush();
            admin.PostBack(M + "mnuToolbar", "0", new Dictionary<string, string> { { absentRow + "cbPresentOnStop", "on" } });
            Assert.Contains("Error! Sommige records zijn mogelijk niet opgeslagen.", admin.Html);

            var user = Data.LoggedIn(false, season);
            user.Get("Aanwezigheden.aspx?id=" + instance.Id);
            // A plain user's check boxes are disabled and there is no save item.
            Assert.Contains("disabled=\"disabled\"", user.Row(">" + absent.Name + "<"));
            Assert.DoesNotContain("Opslaan", user.Html);
        }

        [Fact]
        public void SeasonsAreAddedChangedAndDeleted()
        {
            var admin = Data.LoggedIn(true);
            admin.Get("Seizoenen.aspx");
            // The new-season form's fields in page order: name, start date, end date.
            var fields = admin.Fields().Keys.Where(k => k.StartsWith(M + "dvNewSeason")).ToList();
            admin.Click("Toevoegen", null, new Dictionary<string, string> { { fields[0], "Test 2111" }, { fields[1], "2111-01-01" }, { fields[2], "2111-12-31" } });
            var season = Data.Session.Query<Season>().Single(s => s.Name == "Test 2111");
            // The end date is stored as entered, at midnight, not at the last second of the day as
            // in Data.Season.
            Assert.Equal(new DateTime(2111, 12, 31), season.EndDate);

            admin.Click("Wijzigen", admin.Row(">Test 2111<"));
            // In edit mode the first grid field is the name.
            var name = admin.Fields().Keys.First(k => k.StartsWith(M + "gvSeasons"));
            admin.Click("Opslaan", null, new Dictionary<string, string> { { name, "Test seizoen 2111" } });
            // The row is found by its start date, since its name changed.
            Assert.Contains("Test seizoen 2111", admin.Row("2111-01-01"));
            Data.Session.Clear();
            Assert.Equal("Test seizoen 2111", Data.Session.Get<Season>(season.Id).Name);

            admin.Click("Verwijderen", admin.Row(">Test seizoen 2111<"));
            // Row returns null once no row contains the text.
            Assert.Null(admin.Row("Test seizoen 2111"));
            Data.Session.Clear();
            Assert.Null(Data.Session.Get<Season>(season.Id));
        }

        [Fact]
        public void PagesFollowTheChosenSeason()
        {
            var first = Data.Season(2112);
            var second = Data.Season(2113);
            var member = Data.Member();
            var firstInstance = Data.Instance(new DateTime(2112, 4, 1));
            var secondInstance = Data.Instance(new DateTime(2113, 4, 1));
            Data.Presence(member, firstInstance, true);

            var client = Data.LoggedIn(false, first);
            client.Get("LidDetail.aspx?mode=edit&id=" + member.Id);
            Assert.Contains("Aanwezigheden (1)", client.Html);
            // Choosing the other season on the detail page redraws the count at once.
            client.ChooseSeason("ctl00$DdlSeason", second.Id);
            Assert.Contains("Aanwezigheden (0)", client.Html);
            client.Get("leden.aspx");
            // The members list follows the new season too, with no presence counted.
            Assert.Equal("0", WebFormsClient.Cells(client.Row("showDetail(" + member.Id + ")"))[0]);

            client.Get("Aanwezigheden.aspx");
            Assert.Contains(secondInstance.Id.ToString(), client.Options(M + "lbEventInstance"));
            client.ChooseSeason("ctl00$DdlSeason", first.Id);
            // Switching back lists the first season's instance and drops the second season's.
            Assert.Contains(firstInstance.Id.ToString(), client.Options(M + "lbEventInstance"));
            Assert.DoesNotContain(secondInstance.Id.ToString(), client.Options(M + "lbEventInstance"));
        }

        private static string CheckBoxName(string row)
        {
            // Captures the name up to the dollar just before cbPresent, so name="a$b$cbPresent"
            // gives "a$b$"; without a match the group value is an empty string.
            return System.Text.RegularExpressions.Regex.Match(row, "name=\"([^\"]*\\$)cbPresent\"").Groups[1].Value;
        }
    }
}
