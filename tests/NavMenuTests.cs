using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

public class NavMenuTests
{
    [Fact]
    public void Renders_TopBar_Submenus_Separator_Arrow_Script_Styles_AndTrialBanner()
    {
        string html = Site.Get("Default.aspx");
        Assert.Contains("onmouseover=\"OnMouseOver(event,'Menu_plimenu0',false);\">File</a>", html);
        Assert.Contains(">Help</a></div>", html);
        Assert.Contains("<div class=\"menu\" id=\"Menu_plimenu0\" >", html);
        Assert.Contains("<div class=\"menu\" id=\"Menu_plimenu1\" >", html);
        Assert.Contains(">Open</a><div class=\"separator\"></div>", html);
        Assert.Contains("<span class=\"texttag\">Export</span><span class=\"arrow\">", html);
        Assert.Contains("NavMenu 2.0 Server Control\n   Copyright 2007 DraveZa, Inc.\n\tUnregistered trial version. 60 days left", html);

        string two = Site.Get("tests/Menus.aspx");
        Assert.Single(Regex.Matches(two, "var activeMenu = null;"));
        Assert.Contains("#Postback div.NavMenu, #Postback .MenuItemHoriz, #Postback .MenuItemVert {font-family:Verdana,Arial;", two);
        Assert.Contains("a.MenuItemVert:hover {background-color:Gainsboro; color:Black; cursor: pointer; }", two);
    }

    [Fact]
    public void Actions_PostbackRunsCommandEvent_RedirectsWithNoHandler_AndNavigationLinks()
    {
        HttpResponseMessage chosen = Site.PostBack("Default.aspx", Site.Get("Default.aspx"), "Menu", "Menu_pliitem1");
        Assert.Contains("Chosen: New (Default.aspx?new), item Menu_pliitem1", chosen.Body());

        string html = Site.Get("tests/Menus.aspx");
        HttpResponseMessage redirect = Site.PostBack("tests/Menus.aspx", html, "Postback", "Postback_pliitem2");
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        Assert.EndsWith("help.aspx", redirect.Headers.Location.ToString());

        Assert.Contains("<a class=\"MenuItemVert\" href=\"help.aspx\" >", html);
        Assert.Contains("<a class=\"MenuItemVert\" href=\"open.aspx\" >Open</a>", html);
        Assert.Matches("#Links div.NavMenu \\{[^}]*width:[1-9][0-9]*px;", html);
    }
}
