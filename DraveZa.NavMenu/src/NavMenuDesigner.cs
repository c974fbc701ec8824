using System;
using System.Drawing;
using System.Text;
using System.Xml;
using DraveZa.NavBar;

namespace DraveZa.NavMenu 
{
    /// <summary>
    /// Design-time class for NavMenuCtrl: previews the names of the top-level items.
    /// </summary>
    public class NavMenuDesigner : ControlDesignerBase
    {
        public NavMenuDesigner()
        {
        }

        public override String GetDesignTimeHtml()
        {
            NavMenuCtrl ctrlMenu = (NavMenuCtrl) Component;

            // Show some default HTML markup if we don't have any sources
            if (ctrlMenu.XMLSource == null || ctrlMenu.XMLSource == "")
                return "Set XMLSource property.";

            try
            {
                XmlDocument docSrc = new XmlDocument();
                docSrc.XmlResolver = null;
                docSrc.Load(MapSourcePath(ctrlMenu.XMLSource));

                StringBuilder sbHtml = new StringBuilder();
                sbHtml.Append("<div style=\"font-family:" + ctrlMenu.Font.Name +
                    "; font-size:" + ctrlMenu.Font.Size +
                    "; color:" + ColorTranslator.ToHtml(ctrlMenu.ForeColor) +
                    "; background-color:" + ColorTranslator.ToHtml(ctrlMenu.BackColor) + ";\">");

                foreach (XmlNode n in docSrc.DocumentElement.ChildNodes)
                {
                    if (n.Name == "item" && n.HasChildNodes && n["name"] != null)
                    {
                        // Side by side when horizontal, one a line otherwise
                        sbHtml.Append(ctrlMenu.Horizontal ? "<span style=\"padding: 2px 6px 2px 6px;\">" : "<div>");
                        sbHtml.Append(n["name"].InnerText);
                        sbHtml.Append(ctrlMenu.Horizontal ? "</span>" : "</div>");
                    }
                }
                sbHtml.Append("</div>");
                return sbHtml.ToString();
            }
            catch (Exception exc)
            {
                return exc.GetType().Name + ": " + exc.Message;
            }
        }
    }
}
