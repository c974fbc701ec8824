<%@ Page Language="C#" %>
<%@ Register TagPrefix="dz" Namespace="DraveZa.NavBar" Assembly="NavBarCtrl" %>
<script runat="server">
void Page_Load(object sender, EventArgs e) { Current.Text = "CurSel=" + Bar.CurSel; }
void Bar_SelChanged(object sender, EventArgs e) { Bar.CurSel = "Home"; Handled.Text = "SelChanged ran"; }
</script>
<html><body><form runat="server">
<dz:NavBarCtrl id="Bar" runat="server" XMLSource="bar.xml" Horizontal="true" Font-Names="Verdana,Arial" OnSelChanged="Bar_SelChanged" />
<asp:Label id="Current" runat="server" /><asp:Label id="Handled" runat="server" />
</form></body></html>
