using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace be.evtevik.Tests
{
    /// <summary>
    /// Goes through WebForms pages as a browser does: keeps the session cookie, follows redirects and
    /// posts a page back with the fields it rendered (hidden state, text, checked boxes, selected options).
    /// </summary>
    public class WebFormsClient
    {
        public const string Main = "ctl00$MainContent$";
        private readonly CookieContainer _cookies = new CookieContainer();
        private readonly HttpClient _http;

        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public WebFormsClient(string siteUrl)
        {
            _http = new HttpClient(new HttpClientHandler { CookieContainer = _cookies }) { BaseAddress = new Uri(siteUrl) };
        }

        /// <summary>
        /// For example, "/Default.aspx" gives "Default.aspx".
        /// </summary>
        public string Page { get { return Url.AbsolutePath.TrimStart('/'); } }

        public void Get(string path)
        {
            Send(new HttpRequestMessage(HttpMethod.Get, path));
        }

        public void Login(string name, string password)
        {
            Get("Default.aspx");
            PostBack("", "", new Dictionary<string, string> {
                { Main + "txtUsername", name }, { Main + "txtPassword", password }, { Main + "btnLogin", "Aanmelden" } });
        }

        /// <summary>Posts the page back as __doPostBack(target, argument) does, with changed fields (null unchecks or leaves one out).</summary>
        public void PostBack(string target, string argument = "", IDictionary<string, string> changes = null)
        {
            var fields = Fields();
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            // Changes go in last, so they can override the event fields too.
            foreach (var change in changes ?? new Dictionary<string, string>())
            {
                if (change.Value == null) fields.Remove(change.Key); else fields[change.Key] = change.Value;
            }
            // The action is html-encoded in the markup and may be relative. With no form found it
            // is empty, which posts to the current Url.
            var action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action)) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>Clicks the link with this text inside the given piece of the page, as its __doPostBack does.</summary>
        public void Click(string linkText, string within = null, IDictionary<string, string> changes = null)
        {
            // WebForms writes the quotes in the href as &#39;, so neither target nor argument may
            // hold '&'. The link text must be followed directly by '<'.
            var link = Regex.Match(within ?? Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(linkText) + "<");
            if (!link.Success) throw new InvalidOperationException("No link " + linkText + " on " + Url);
            PostBack(link.Groups[1].Value, link.Groups[2].Value, changes);
        }

        public void ChooseSeason(string dropDown, int seasonId)
        {
            PostBack(dropDown, "", new Dictionary<string, string> { { dropDown, seasonId.ToString() } });
        }

        /// <summary>The body that this session gets for a page, without following its redirect.</summary>
        public string Unfollowed(string path)
        {
            // This is a separate client on the same cookies: the session is kept, but Html and Url
            // stay untouched.
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = _cookies }) { BaseAddress = _http.BaseAddress })
                return http.GetAsync(path).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The values that the form would post: inputs with their values, checked boxes, selected options.</summary>
        public Dictionary<string, string> Fields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                var name = Attribute(input.Value, "name");
                var type = Attribute(input.Value, "type") ?? "text";
                // A browser leaves out unchecked boxes and buttons that were not clicked; an input
                // without a type counts as text.
                if (name == null || type == "submit" || type == "button" || (type == "checkbox" && !input.Value.Contains("checked")))
                    continue;
                // A checked box without a value posts "on".
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                // With no option marked selected, the first option is posted.
                var chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields[WebUtility.HtmlDecode(select.Groups[1].Value)] = Attribute(chosen, "value");
            }
            return fields;
        }

        /// <summary>The option values of a drop-down, in their order.</summary>
        public List<string> Options(string name)
        {
            // With no such drop-down, the result is an empty list.
            var select = Regex.Match(Html, "<select[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return Regex.Matches(select.Groups[1].Value, "<option[^>]*>").Cast<Match>().Select(o => Attribute(o.Value, "value")).ToList();
        }

        /// <summary>The table row whose html holds the given text, or null.</summary>
        public string Row(string containing)
        {
            return Regex.Matches(Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Value).FirstOrDefault(row => row.Contains(containing));
        }

        /// <summary>The texts of a row's cells.</summary>
        public static List<string> Cells(string row)
        {
            return Regex.Matches(row, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => WebUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]*>", "")).Trim()).ToList();
        }

        private static string Attribute(string tag, string name)
        {
            // The leading whitespace keeps "name" from matching inside a longer attribute name.
            // Only double-quoted values are read.
            var match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private void Send(HttpRequestMessage request)
        {
            using (var response = _http.SendAsync(request).Result)
            {
                Html = response.Content.ReadAsStringAsync().Result;
                // Url comes from the request the response answers, which after a followed redirect
                // is the final page, so Page and relative form actions resolve against where the
                // browser ended up. Html and Url are set before the status check so the error text
                // and page stay inspectable.
                Url = response.RequestMessage.RequestUri;
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException((int)response.StatusCode + " on " + Url + ": " + Html);
            }
        }
    }
}
