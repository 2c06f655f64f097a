/*
 * Drives the site over HTTP the way a signed-in user's browser would, keeping cookies in one
 * HttpClient so the session lasts from request to request. The constructor signs in on MainPage as
 * the given user and then requests the budget page. Every Get or Post stores the final URL and the
 * HTML-decoded body in Url and Page, and the next Post builds its form from that Page. Grid, Alert
 * and Rows trigger the grid or read the page through regular expressions over the page text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

// A user's browser on the site at POS_WEB_URL, signed in through MainPage.
class Browser
{
    /// <summary>
    /// Paths are appended directly to this value, so POS_WEB_URL must end with a slash.
    /// </summary>
    static readonly string Site = Environment.GetEnvironmentVariable("POS_WEB_URL");
    HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Url;
    public string Page;

    public Browser(string user)
    {
        Get("MainPage.aspx");
        Post("ddlUSER", user, "btnLOGIN", "登入");
        Get("STK_Estimated.aspx?Sel=STK_Estimated");
    }

    void Take(HttpResponseMessage response)
    {
        // The request message holds the URI after any redirect, so Url shows where a redirect
        // landed.
        Url = response.RequestMessage.RequestUri.ToString();
        Page = WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);
    }

    public void Get(string path)
    {
        Take(client.GetAsync(Site + path).Result);
    }

    // Posts the page's form back as a browser would, with these fields set.
    public void Post(params string[] namesAndValues)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Page, "<input ([^>]*)>"))
        {
            string attributes = input.Groups[1].Value;
            // Submit and disabled inputs are left out, as a browser leaves them out, so the only
            // button sent is the one named in namesAndValues.
            if (!attributes.Contains("submit") && !attributes.Contains("disabled"))
                form[Attribute(attributes, "name")] = Attribute(attributes, "value");
        }
        foreach (Match select in Regex.Matches(Page, "<select name=\"([^\"]*)\"(?! disabled)(?:[^<]|</?o)*?selected=\"selected\" value=\"([^\"]*)\""))
        {
            form[select.Groups[1].Value] = select.Groups[2].Value;
        }
        // Given fields are applied last, so they override values read from the page.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            form[namesAndValues[i]] = namesAndValues[i + 1];
        }
        Take(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
    }

    static string Attribute(string attributes, string name)
    {
        return Regex.Match(attributes, name + "=\"([^\"]*)\"").Groups[1].Value;
    }

    // Follows the grid's link New, Edit (a key), Update or Cancel.
    public void Grid(string command, params string[] namesAndValues)
    {
        Post(namesAndValues.Concat(new[] { "__EVENTTARGET", "ASPxGridView1", "__EVENTARGUMENT", command }).ToArray());
    }

    public string Alert
    {
        get { return Regex.Match(Page, "alert\\('([^']*)'\\)").Groups[1].Value; }
    }

    // The grid's data rows: store name, date, amount, creator.
    public List<string> Rows
    {
        get { return Regex.Matches(Page, "labNO_STORE\">([^<]*)</span></td><td>([^ ]*) [^<]*</td><td>([^<]*)</td><td>([^<]*)").Cast<Match>().Select(row => row.Result("$1 $2 $3 $4")).ToList(); }
    }
}
