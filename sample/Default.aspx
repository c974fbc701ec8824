<%@ Page Language="C#" %>
<%@ Register TagPrefix="dz" Namespace="DraveZa.NavMenu" Assembly="NavMenuCtrl" %>
<%@ Register TagPrefix="dz" Namespace="DraveZa.NavBar" Assembly="NavBarCtrl" %>
<script runat="server">
void Menu_Command(object sender, DraveZa.NavMenu.MenuCommandEventArgs e)
{
    Chosen.Text = "Chosen: " + e.Name + " (" + e.Command + "), item " + e.Id;
}
</script>
<html>
<head><title>DraveZa NavMenu and NavBar</title></head>
<body>
<form runat="server">
<dz:NavMenuCtrl id="Menu" runat="server" XMLSource="menu.xml" Horizontal="true" Action="Postback" OnCommandEvent="Menu_Command" />
<p><asp:Label id="Chosen" runat="server" /></p>
<dz:NavBarCtrl id="Bar" runat="server" XMLSource="bar.xml" Horizontal="false" Bullets="Normal" Width="160px" />
</form>
</body>
</html>
