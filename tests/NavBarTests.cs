using System.Net;
using System.Net.Http;
using Xunit;

public class NavBarTests
{
    [Fact]
    public void Renders_Links_Span_Header_Separator_Bullets_AndFonts()
    {
        string html = Site.Get("Default.aspx");
        Assert.Contains("<span class=\"navHeader\" >Products</span>", html);
        Assert.Contains("div.Bar span.navHeader {font-weight:bold;}", html);
        Assert.Contains("<a class=\"navButton\" href=\"Default.aspx\">&#x2022; Home</a>", html);
        Assert.Contains("<span class=\"navButton\" >&#x2022; Coming soon</span>", html);
        Assert.Contains("<div class=\"separator\"></div><a class=\"navButton\" href=\"Default.aspx?contact\">", html);
        Assert.Contains("NavBar 2.0 Server Control\n   Copyright 2007 DraveZa, Inc.\n\tUnregistered trial version. 60 days left", html);

        string horizontal = Site.Get("tests/Bar.aspx");
        Assert.Contains("<a class=\"navButton\" href=\"home.aspx\">Home</a><a class=\"navButton\" href=\"contact.aspx\">", horizontal);
        Assert.DoesNotContain("class=\"separator\"", horizontal);
        Assert.Contains("div.Bar {font-family:Verdana,Arial;", horizontal);
    }

    [Fact]
    public void Postback_RedirectsToTheValue_OrRunsSelChanged_AndKeepsCurSel()
    {
        HttpResponseMessage redirect = Site.PostBack("Default.aspx", Site.Get("Default.aspx"), "Bar", "Downloads");
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        Assert.EndsWith("Default.aspx?downloads", redirect.Headers.Location.ToString());

        HttpResponseMessage handled = Site.PostBack("tests/Bar.aspx", Site.Get("tests/Bar.aspx"), "Bar", "Home");
        Assert.Equal(HttpStatusCode.OK, handled.StatusCode);
        string html = handled.Body();
        Assert.Contains("SelChanged ran", html);
        Assert.Contains("CurSel=<", html);

        Assert.Contains("CurSel=Home<", Site.PostBack("tests/Bar.aspx", html, "", "").Body());
    }
}
