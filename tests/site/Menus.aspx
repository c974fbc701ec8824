<%@ Page Language="C#" %>
<%@ Register TagPrefix="dz" Namespace="DraveZa.NavMenu" Assembly="NavMenuCtrl" %>
<html><body><form runat="server">
<dz:NavMenuCtrl id="Postback" runat="server" XMLSource="menu.xml" Cursor="Pointer" Font-Names="Verdana,Arial" />
<dz:NavMenuCtrl id="Links" runat="server" XMLSource="menu.xml" Horizontal="false" Action="Navigation" />
</form></body></html>
