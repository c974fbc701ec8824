using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;

// The sample site and the test pages (tests/site, at /tests) as tests/run serves them; SITE_URL names
// another address.
static class Site
{
    static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/")
    };

    public static string Get(string page)
    {
        return Client.GetStringAsync(page).Result;
    }

    // Posts the page back as __doPostBack does, with the view state of its last answer, html.
    public static HttpResponseMessage PostBack(string page, string html, string target, string argument)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["__VIEWSTATE"] = Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        return Client.PostAsync(page, new FormUrlEncodedContent(form)).Result;
    }

    public static string Body(this HttpResponseMessage response)
    {
        return response.Content.ReadAsStringAsync().Result;
    }
}
