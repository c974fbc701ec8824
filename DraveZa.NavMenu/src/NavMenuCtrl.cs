/*
 * Renders a drop-down navigation menu from an XML file and turns item clicks into plain links,
 * postbacks or redirects. On load, the file's top-level item elements become one menu, and nested
 * item elements become separate, hidden submenu divs; each item gets a generated id, cached with
 * its name and value. Pre-render registers the client script that places, shows and hides those
 * divs as the mouse moves. Render writes a style block scoped to the control's client id, followed
 * by every menu's HTML. On postback the item id is looked up in that cache and either raised as
 * CommandEvent or, with no handler, used to redirect to the item's value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using DraveZa.NavBar;


namespace DraveZa.NavMenu 
{
    /// <summary>
    /// Signature of CommandEvent handlers; RaisePostBackEvent invokes it with the control itself as
    /// sender.
    /// </summary>
    public delegate void MenuCommandEventHandler(object sender, MenuCommandEventArgs e);

    /// <summary>
    /// Embedded class representing the navigation menu control
    /// </summary>
    [
    DefaultProperty("XMLSource"),
    Designer(typeof(NavMenuDesigner)),
    DefaultEvent("CommandEvent"),
    ToolboxData("<{0}:NavMenuCtrl runat=server></{0}:NavMenuCtrl>"),
    LicenseProvider(typeof(TrialLicenseProvider))
    ]
    public class NavMenuCtrl : WebControl, IPostBackEventHandler
    {
        #region InstanceData
        /// <summary>
        /// Virtual path of the XML menu definition; OnLoad maps it to a file and builds nothing
        /// when it is null.
        /// </summary>
        private String m_sSource;
        private Color m_cHiLiteColor;
        private Color m_cHiLiteTextColor;
        private bool m_fBorder;
        private bool m_fSubBorder;
        private bool m_fHiLiteBorder;
        private bool m_fHasLines;
        private bool m_fHorizontal; 
        /// <summary>
        /// HTML string for each built menu div; after OnLoad the top-level menu sits at index 0
        /// with the submenus after it, and Render writes them in that order.
        /// </summary>
        private ArrayList m_listMenus;
        /// <summary>
        /// Maps each generated item id to that item's name and value; it is rebuilt on every OnLoad
        /// so RaisePostBackEvent can resolve the postback argument.
        /// </summary>
        private Hashtable m_mapActions;        
        /// <summary>
        /// Counters behind GenMenuID and GenItemID; each call uses the current value and then
        /// increments it, so ids differ within this control instance.
        /// </summary>
        private int m_iIDBase;
        private int m_iItemIDBase;
        /// <summary>
        /// Pixel width of the widest top-level item name, found during BuildMenu; in vertical
        /// layout it drives item padding and the menu width.
        /// </summary>
        private int m_iMaxWidth;
        private CursorType m_eCursor;
        private ActionType m_eAction;

        // Licensing
        private TrialLicense m_licLicense;
        #endregion
        
        #region ClassDeclarations
        /// <summary>
        /// Name and value cached per item id, read back when a postback names that id.
        /// </summary>
        private class CommandEventData
        {
            public String sName;
            public String sValue;
        }

        /// <summary>
        /// Layout data for one top-level item, gathered in BuildMenu's first pass and written out
        /// in its second; separator entries set only fSeparator.
        /// </summary>
        private class MenuItemData
        {
            public String sName;
            public String sValue;
            public String sItemID;
            public String sChildID;
            public bool fVertical;
            public bool fHasMenu;
            public bool fSeparator;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Validate throws when no valid license is granted, so construction fails; otherwise the
        /// returned license feeds the registration text in Render.
        /// </summary>
        public NavMenuCtrl() : base()
        {
            m_licLicense = (TrialLicense)LicenseManager.Validate(
                                typeof(NavMenuCtrl),
                                this
                                );
            
            // Default Settings
            m_fBorder = true;
            m_fSubBorder = true;
            m_fHiLiteBorder = false;
            m_fHasLines = false;
            m_fHorizontal = true;
            // Colors and border settings here feed the CSS that Render writes, not WebControl's
            // own attribute rendering.
            this.BackColor = Color.LightGray;
            this.ForeColor = Color.Black;
            this.HiLiteBackColor = Color.Gainsboro;
            // The highlighted text color copies the fore color, so this must follow the ForeColor
            // assignment above.
            this.HiLiteText = this.ForeColor;
            this.BorderColor = Color.Black;
            this.BorderWidth = Unit.Pixel(1);
            this.BorderStyle = BorderStyle.Outset;
            this.m_eCursor = CursorType.Default;
            this.m_eAction = ActionType.Postback;

            // BuildMenu creates its measuring font from this name and the size's numeric value, so
            // these defaults also set the pixel widths used for vertical padding.
            this.Font.Name = "menu";
            this.Font.Size = FontUnit.Point(8);
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised from RaisePostBackEvent for a known item id; when no handler is attached, the
        /// control redirects to the item's value instead.
        /// </summary>
        public event MenuCommandEventHandler CommandEvent;
        #endregion

        #region Properties
        [
        Category("Appearance"),
        Description("Background color for highlighted items.")
        ]
        public Color HiLiteBackColor 
        {
            get 
            {
                return this.m_cHiLiteColor;
            }
            set 
            {
                this.m_cHiLiteColor = value;
            }
        }

        [
        Category("Appearance"),
        Description("Color of highlighted text.")
        ]
        public Color HiLiteText 
        {
            get 
            {
                return this.m_cHiLiteTextColor;
            }
            set 
            {
                this.m_cHiLiteTextColor = value;
            }
        }

        /// <summary>
        /// Resolved with Server.MapPath in OnLoad; the root element's children named item or
        /// separator become the top-level menu.
        /// </summary>
        [
        Category("Data"),
        Description("Specifies the menu items."),
        Editor("System.Web.UI.Design.XmlUrlEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))
        ]
        public String XMLSource 
        {
            get 
            {
                return m_sSource;
            }
            set 
            {
                m_sSource = value;
            }
        }

        /// <summary>
        /// Affects only the top-level div's CSS in Render; SubMenuBorder governs the submenu divs.
        /// </summary>
        [
        Category("Appearance"),
        Description("Display a border around top level menu.")
        ]
        public bool Border 
        {
            get 
            {
                return m_fBorder;
            }
            set 
            {
                m_fBorder = value;
            }
        }

        [
        Category("Appearance"),
        Description("Display a border around sub menus.")
        ]
        public bool SubMenuBorder 
        {
            get 
            {
                return m_fSubBorder;
            }
            set 
            {
                m_fSubBorder = value;
            }
        }

        [
        Category("Appearance"),
        Description("Display a border around hilighted menu items.")
        ]
        public bool HiLiteBorder 
        {
            get 
            {
                return m_fHiLiteBorder;
            }
            set 
            {
                m_fHiLiteBorder = value;
            }
        }

        /// <summary>
        /// When true, Render gives every item a border from BorderStyle, BorderColor and
        /// BorderWidth, and both builders drop separator elements.
        /// </summary>
        [
        Category("Appearance"),
        Description("Draw lines around menu items.")
        ]
        public bool HasLines 
        {
            get 
            {
                return m_fHasLines;
            }
            set 
            {
                m_fHasLines = value;
            }
        }

        /// <summary>
        /// Chooses MenuItemHoriz or MenuItemVert, whether top-level items are padded to
        /// m_iMaxWidth, whether top-level separators appear, and whether submenus of top-level
        /// items open below or beside them.
        /// </summary>
        [
        Category("Appearance"),
        Description("Display menu horizontally.")
        ]
        public bool Horizontal 
        {
            get 
            {
                return m_fHorizontal;
            }
            set 
            {
                m_fHorizontal = value;
            }
        }

        /// <summary>
        /// Applied only to the hover rule through CursorTranslator; the other menu rules set cursor
        /// to default.
        /// </summary>
        [
        Category("Appearance"),
        Description("Style of mouse cursor.")
        ]
        public CursorType Cursor 
        {
            get 
            {
                return m_eCursor;
            }
            set 
            {
                m_eCursor = value;
            }
        }

        /// <summary>
        /// With Navigation, items that have a value become plain links to it; under any other
        /// setting, and for items without a value, the anchor uses an onclick that posts back or
        /// does nothing.
        /// </summary>
        [
        Category("Behavior"),
        Description("Method to execute action.")
        ]
        public ActionType Action 
        {
            get 
            {
                return m_eAction;
            }
            set 
            {
                m_eAction = value;
            }
        }

        /// <summary>
        /// Render writes its own wrapper div without CssClass or ToolTip, so neither reaches the
        /// output; Browsable(false) keeps both out of the property grid.
        /// </summary>
        [
        Browsable(false)
        ]
        public override String CssClass 
        {
            get 
            {
                return base.CssClass;
            }
            set 
            {
                base.CssClass = value;
            }
        }

        [
        Browsable(false)
        ]
        public override String ToolTip 
        {
            get 
            {
                return base.ToolTip;
            }
            set 
            {
                base.ToolTip = value;
            }
        }
        #endregion

        #region Properties_Private
        /// <summary>
        /// Builds a submenu div id from UniqueID and the menu counter; for a UniqueID of Menu1 the
        /// first two calls return Menu1_plimenu0 and Menu1_plimenu1. The client script finds the
        /// div by this id.
        /// </summary>
        private String GenMenuID() 
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append(this.UniqueID);
            sbTemp.Append("_plimenu");
            sbTemp.Append(m_iIDBase.ToString());
            m_iIDBase++;
            return sbTemp.ToString();
        }
        
        /// <summary>
        /// Same scheme as GenMenuID but with its own counter and the _pliitem prefix, so item ids
        /// cannot equal menu ids; the id is both the postback argument and the m_mapActions key.
        /// </summary>
        private String GenItemID() 
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append(this.UniqueID);
            sbTemp.Append("_pliitem");
            sbTemp.Append(m_iItemIDBase.ToString());
            m_iItemIDBase++;
            return sbTemp.ToString();
        }

        /// <summary>
        /// Raises m_iMaxWidth to the measured width of s, truncated to whole pixels; the value only
        /// grows, so widths 40, 72 and 55 leave 72.
        /// </summary>
        private void SetMaxWidth(String s , Font f, Graphics g) 
        {            
            int iWidth = (int)g.MeasureString(s, f).Width;
            if (iWidth > this.m_iMaxWidth) this.m_iMaxWidth = iWidth;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Recreates the list and the map on every request before building, so both reflect the
        /// current XML file; with no source, Render outputs only the wrapper and style block.
        /// </summary>
        protected override void OnLoad(EventArgs e) 
        {
            m_listMenus = new ArrayList();
            m_mapActions = new Hashtable();

            if (m_sSource != null) 
            {
                XmlDocument xdocMenu = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched during Load.
                xdocMenu.XmlResolver = null;
                xdocMenu.Load(Page.Server.MapPath(m_sSource));
                // Only the root element's children are parsed here; deeper levels go through
                // BuildSubMenu.
                BuildMenu(xdocMenu.DocumentElement);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Parses the specified xml menu definition 
        /// </summary>
        /// <param name="node">xml node to parse</param>
        private void BuildMenu(XmlNode node) 
        {
            // Items are queued instead of written at once because vertical padding needs
            // m_iMaxWidth, which is final only after every top-level name has been measured.
            Queue queueItems = new Queue();
            StringBuilder sbMenuHtml = new StringBuilder();            

            if (node.HasChildNodes) 
            {
                // Class NavMenu matches Render's div.NavMenu rule; unlike submenu divs, this div
                // has no id.
                sbMenuHtml.Append("<div class=\"NavMenu\">");

                // Create a temporary drawing surface to measure widths
                Font fontTemp = new Font(this.Font.Name,(float)this.Font.Size.Unit.Value);
                // A 1x1 bitmap suffices because the Graphics object is used only for
                // MeasureString; graphics, bitmap and font are disposed after the second pass.
                Bitmap bmpTemp = new Bitmap(1,1,PixelFormat.Format32bppRgb);
                Graphics graphics = Graphics.FromImage(bmpTemp);

                foreach (XmlNode childNode in node.ChildNodes) 
                {
                    // Elements other than item and separator, and items with no child nodes, are
                    // skipped and get no id.
                    if (childNode.Name == "item") 
                    {
                        MenuItemData item = new MenuItemData();

                        if (childNode.HasChildNodes) 
                        {
                            CommandEventData eventData = new CommandEventData();
                            
                            // Get children
                            String name = childNode["name"]!=null ? childNode["name"].InnerText : null;
                            String val = childNode["value"]!=null ? childNode["value"].InnerText : null;

                            // Set menu item private data
                            item.sName = name;
                            item.sValue = val;

                            // Set menu item public data
                            SetMaxWidth(name, fontTemp, graphics);

                            // Create item ID and cache action
                            String itemid = GenItemID();
                            eventData.sName = name;
                            eventData.sValue = val;
                            // Hashtable.Add throws on a duplicate key; the incrementing item
                            // counter keeps keys distinct within one build.
                            m_mapActions.Add(itemid, eventData);
                            item.sItemID = itemid;

                            // Check to see if orientation affects item formatting
                            if (this.Horizontal)
                                item.fVertical = false;
                            else
                                item.fVertical = true;

                            // Check for child nodes
                            item.fHasMenu = false;
                            // A direct child element named item marks a submenu; its id is
                            // generated here so the anchor's onmouseover can name the div.
                            bool fChildren = childNode["item"] != null;
                            String sChildID = null;
                            // The submenu is built during this first pass, so its HTML enters
                            // m_listMenus before the top-level menu, which is later inserted at
                            // index 0.
                            if (fChildren)
                            {
                                // Create id
                                sChildID = GenMenuID();
                                item.fHasMenu = true;
                                item.sChildID = sChildID;
                            }
                            
                            // Parse Submenu
                            if (fChildren) 
                                BuildSubMenu(childNode, true, sChildID);

                            // Add to list of menu items
                            queueItems.Enqueue(item);
                        }
                    }
                    else if (childNode.Name == "separator") 
                    {
                        // Top-level separators are kept only for a vertical menu without item
                        // lines; a horizontal bar or lined items drop them.
                        if (!this.Horizontal && !this.HasLines) 
                        {
                            MenuItemData item = new MenuItemData();
                            item.fSeparator = true;
                            queueItems.Enqueue(item);
                        }
                    }
                }

                // Second pass: m_iMaxWidth is final now, so each vertical item's padding can be
                // computed.
                foreach (MenuItemData item in queueItems) 
                {
                    // Write out the menu item
                    if (item.fSeparator) 
                    {
                        sbMenuHtml.Append("<div class=\"separator\">");
                        sbMenuHtml.Append("</div>");
                        continue;
                    }

                    sbMenuHtml.Append("<a class=\"");

                    if (!this.Horizontal) 
                    {
                        sbMenuHtml.Append("MenuItemVert\" ");
                    }
                    else 
                    {
                        sbMenuHtml.Append("MenuItemHoriz\" ");
                    }

                    // Navigation items link straight to the value; otherwise the empty href plus
                    // return false keeps the browser in place, and only items with a value also
                    // call the postback script with their item id.
                    if (this.Action == ActionType.Navigation && item.sValue != null) 
                    {
                        sbMenuHtml.Append("href=\""+item.sValue+"\" ");
                    }
                    else 
                    {
                        sbMenuHtml.Append("href=\"\" onclick=\" ");
                        
                        if (item.sValue != null) 
                        {
                            sbMenuHtml.Append(this.Page.GetPostBackEventReference(
                                this, item.sItemID) + "; ");
                        }
                        sbMenuHtml.Append("return false;\" ");
                    }

                    // Create onmouseover event 
                    if (item.fHasMenu) 
                    {
                        // OnMouseOver in the registered script opens the submenu below a
                        // horizontal item or to the right of a vertical one, using the fVertical
                        // flag written here.
                        sbMenuHtml.Append("onmouseover=\"OnMouseOver(event,'");
                        sbMenuHtml.Append(item.sChildID+"',"+(item.fVertical?"true":"false")+");\"");
                    }
                    sbMenuHtml.Append(">");

                    // Added to support right aligned expanders in menu
                    if (item.fVertical)
                    {
                        // get width of container
                        Font fontArrow = new Font("Webdings",9.0f);                    
                        // Measures with the menu font fontTemp; fontArrow (Webdings) is used only to
                        // measure the arrow glyph.
                        SizeF size = graphics.MeasureString(item.sName, fontTemp);

                        int iTextSize = (int)size.Width;
                        // The arrow is measured in the same symbol font at 9pt that Render's
                        // .arrow rule applies for capable browsers.
                        int iArrowSize = (int)graphics.MeasureString("4",fontArrow).Width;
                        fontArrow.Dispose();

                        // Determine spacing
                        int iSpacing;
                        // Spacing reserves 28 pixels past the widest name, minus the arrow's width
                        // when an arrow follows, matching the m_iMaxWidth + 28 width Render gives
                        // the vertical menu. Example: widest 80, text 50, arrow 10 gives padding
                        // 80 + 18 - 50 = 48, and 50 + 48 + 10 = 108; without an arrow it is 80 +
                        // 28 - 50 = 58.
                        if (item.fHasMenu)
                            iSpacing = 28 - iArrowSize;
                        else
                            iSpacing = 28;

                        sbMenuHtml.Append("<span style=\"padding-right:");
                        sbMenuHtml.Append(((this.m_iMaxWidth + iSpacing) - iTextSize) + "px;\">");
                    }
                    sbMenuHtml.Append(item.sName);
                    
                    // Ending span for right-aligned expanders
                    if (item.fVertical) 
                    {
                        sbMenuHtml.Append("</span>");
                        if (item.fHasMenu)
                        {
                            // The arrow text depends on the browser: capable browsers get a
                            // character drawn in the symbol font, and others get a numeric
                            // character reference. Render's .arrow rule uses the same MSDomVersion
                            // test, so the two must change together.
                            sbMenuHtml.Append("<span class=\"arrow\">");
                            
                            // Determine if we can support Webdings
                            if (this.Page.Request.Browser.MSDomVersion.Major >= 4)
                                sbMenuHtml.Append("4");
                            else
                                sbMenuHtml.Append("&#9654;");

                            sbMenuHtml.Append("</span>");
                        }
                    }
                    sbMenuHtml.Append("</a>");
                }

                // End menu container
                sbMenuHtml.Append("</div>");

                // Add to list of drawable menus
                m_listMenus.Insert(0, sbMenuHtml.ToString());

                // Dispose of temp drawing surface
                graphics.Dispose();
                // Disposal waits until after the second pass, which still measures with graphics
                // and fontTemp.
                bmpTemp.Dispose();
                fontTemp.Dispose();
            }
        }

        /// <summary>
        /// Parses the specified xml menu definition and generates a drawable menu.
        /// </summary>
        /// <param name="node">xml node to parse</param>
        /// <param name="fRoot">true for the submenu of a top-level item, false for a nested one</param>
        private void BuildSubMenu(XmlNode node, bool fRoot, String sID) 
        {
            // Builds one hidden submenu div and appends it to m_listMenus only after recursing
            // into nested submenus, so each nested div is listed before its parent. Render writes
            // all the divs as siblings, and the script positions them.
            StringBuilder sbMenuHtml = new StringBuilder ();

            // Begin building menu
            if (node.HasChildNodes) 
            {
                // Create marker in object data to indicate first print
                bool fPrinted = false;

                // Create menu div
                sbMenuHtml.Append("<div class=\"menu\" id=\"" + sID + "\" ");

                // Parse children nodes
                foreach (XmlNode childNode in node.ChildNodes) 
                {
                    if (childNode.Name == "item") 
                    {
                        // Only items with child nodes are built
                        if (childNode.HasChildNodes) 
                        {
                            // Get children
                            String name = childNode["name"]!=null ? childNode["name"].InnerText : null;
                            String val = childNode["value"]!=null ? childNode["value"].InnerText : null;

                            // Create item ID and cache action
                            CommandEventData eventData = new CommandEventData();
                            String itemid = GenItemID();
                            eventData.sName = name;
                            eventData.sValue = val;
                            this.m_mapActions.Add(itemid, eventData);

                            // Check for child nodes
                            bool fChildren = childNode["item"] != null;
                            String sChildID = null;
                            // The div gets SubMenuHandler only when the first entry written is an
                            // item with a submenu; on hover over the div, that handler hides any
                            // nested submenu the div has open.
                            if (fChildren)
                            {
                                // Create id
                                sChildID = GenMenuID();

                                // ID onmouseover if first menu                            
                                if (!fPrinted)
                                    sbMenuHtml.Append("onmouseover=\"SubMenuHandler(event);\"");
                            }


                            // Close div tag for first print
                            if (!fPrinted) 
                            {
                                // The start tag stays open until the first item or separator is
                                // written, so the attribute above can still be added; fPrinted
                                // closes it exactly once, and the separator branch does the same.
                                sbMenuHtml.Append(">");
                                fPrinted = true;
                            }

                            // Generate menu item 
                            sbMenuHtml.Append("<a class=\"MenuItemVert\" ");

                            // Same link-or-postback choice as top-level items, keyed by this
                            // item's id.
                            if (this.Action == ActionType.Navigation && val != null) 
                            {
                                 sbMenuHtml.Append("href=\""+val+"\" ");
                            }
                            else 
                            {
                                sbMenuHtml.Append("href=\"\" onclick=\"");

                                if (val != null) 
                                {
                                    sbMenuHtml.Append(this.Page.GetPostBackEventReference(
                                        this, itemid) + "; ");
                                }
                                sbMenuHtml.Append("return false;\" ");
                            }

                            // Create onmouseover event 
                            if (fChildren) 
                            {
                                // ShowSubMenu places the div to the right of the item, flips it to
                                // the left when it would pass the visible window's right edge, and
                                // clamps its top within the window.
                                sbMenuHtml.Append("onmouseover=\"ShowSubMenu(event,'"+sChildID+"');\"");
                            }
                            sbMenuHtml.Append(">");                            

                            if (fChildren) 
                            {
                                // Submenus get no server-side width measurement; the texttag span
                                // lets adjustArrows pad the text on first show so the arrows line
                                // up with the first item's width.
                                sbMenuHtml.Append("<span class=\"texttag\">");                                
                            }
                            sbMenuHtml.Append(name);

                            if (fChildren) 
                            {
                                // Closing span for tagged text
                                sbMenuHtml.Append("</span>");

                                // Draw expand indicator
                                sbMenuHtml.Append("<span class=\"arrow\">");
                                
                                // Determine if we can support Webdings
                                if (this.Page.Request.Browser.MSDomVersion.Major >= 4)
                                    sbMenuHtml.Append("4");
                                else
                                    sbMenuHtml.Append("&#9654");

                                sbMenuHtml.Append("</span>");
                            }
                            sbMenuHtml.Append("</a>");

                            if (fChildren) 
                            {
                                // Recursion runs after this anchor is complete and uses the id
                                // generated above, so the ShowSubMenu call and the new div match.
                                BuildSubMenu(childNode, false, sChildID);
                            }
                        }
                    }
                    else if (childNode.Name == "separator") 
                    {
                        // Submenu separators are dropped only when item lines are drawn;
                        // orientation plays no part here.
                        if (!this.HasLines) 
                        {
                            // Close div tag if the separator prints first
                            if (!fPrinted)
                            {
                                sbMenuHtml.Append(">");
                                fPrinted = true;
                            }
                            sbMenuHtml.Append("<div class=\"separator\">");
                            sbMenuHtml.Append("</div>");
                        }
                    }
                }

                // End menu div and add Html string to collection
                sbMenuHtml.Append("</div>");
                this.m_listMenus.Add(sbMenuHtml.ToString());
            }
        }

        /// <summary>
        /// On Pre-Render, render any client side script outside of output calls.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreRender(EventArgs e) 
        {
            // Registered under a fixed key, so several menus on one page share one copy. The
            // script tracks the hovered top-level item in activeMenu and chains open menus through
            // expando properties: m_activeMenu points at what an item or div has open, m_subMenu
            // at a submenu item's div, and HideSubMenu walks that chain recursively. Each shown
            // menu takes zBase and increments it, so the newest stacks on top. OnMouseOut,
            // attached when menus first show, closes everything once the pointer moves outside all
            // divs of class menu.
            this.Page.RegisterClientScriptBlock("NavMenuScript",
                "<script language=\"javascript\">" 
                + "var activeMenu = null;"
                + "var zBase = 7777777;"
                + "function getElemLeft(elem)"
                + "{"
                + "    var x;"
                + "    x = elem.offsetLeft;"
                + "    if (elem.offsetParent != null && (elem.className != \"menu\"))"
                + "        x += getElemLeft(elem.offsetParent);"
                + "    return x;"
                + "}"
                + "function getElemTop(elem)"
                + "{"
                + "    var y;"
                + "    y = elem.offsetTop;"
                + "    if (elem.offsetParent && (elem.className != \"menu\"))"
                + "        y += getElemTop(elem.offsetParent);"
                + "    return y;"
                + "}"
                + "function getBaseElem(elem,tag,className)"
                + "{"
                + "    while (elem != null)"
                + "    {"
                + "        if (elem.tagName != null && elem.tagName == tag && containsClass(elem,className))"
                + "            return elem;"
                + "        elem = elem.parentNode;"
                + "    }"
                + "    return elem;"
                + "}"
                + "function containsClass(elem,name)"
                + "{"
                + "    var i, classlist;"
                + "    classlist = elem.className.split(\" \");"
                + "    for (i = 0; i < classlist.length; i++)"
                + "    {"
                + "        if (classlist[i] == name)"
                + "            return true;"
                + "    }"
                + "    return false;"
                + "}"
                + "function getEventTarget(evt)"
                + "{"
                + "    evt = (evt)?evt:((event)?event:null);"
                + "    return (evt.srcElement)?evt.srcElement:((evt.currentTarget)?evt.currentTarget:null); "
                + "}"
                + "function adjustArrows(menuObj)"
                + "{"
                + "    taglist = menuObj.getElementsByTagName(\"A\");"
                + "    if (taglist.length > 0)"
                + "    {"
                + "        textwidth = taglist[0].offsetWidth;"
                + "        for (i = 0; i < taglist.length; i++)"
                + "        {"
                + "            itemlist = taglist[i].getElementsByTagName(\"SPAN\");"
                + "            te  = null;"
                + "            ae = null;"
                + "            for (j = 0; j < itemlist.length; j++)"
                + "            {"
                + "                if (containsClass(itemlist[j], \"texttag\"))"
                + "                    te = itemlist[j];"
                + "                if (containsClass(itemlist[j], \"arrow\"))"
                + "                    ae = itemlist[j];"
                + "            }"
                + "            if (te != null && ae != null)"
                + "                te.style.paddingRight = (textwidth - (te.offsetWidth + ae.offsetWidth)) + \"px\";"
                + "        }"
                + "    }"
                + "}"
                + "function ShowMenu(evt,menuid,fVert)"
                + "{"
                + "    var item = getEventTarget(evt);"
                + "    var menuObj = document.getElementById(menuid);"
                + "    if (document.all && fVert) item = getBaseElem(item,\"A\",\"MenuItemVert\");"
                + "    if (item.m_activeMenu == null)"
                + "    {"
                + "        item.m_activeMenu = menuObj;"
                + "        if (!item.m_activeMenu.m_fInit)"
                + "        {"
                + "            adjustArrows(item.m_activeMenu);"
                + "            item.m_activeMenu.m_fInit = true;"
                + "        }"
                + "    }"
                + "    if (item.onmouseout == null)"
                + "        item.onmouseout = OnMouseOut;"
                + "    if (item == activeMenu)"
                + "        return false;"
                + "    if ( activeMenu != null)"
                + "    {"
                + "        if (activeMenu.m_activeMenu != null)"
                + "        {"
                + "             HideSubMenu(activeMenu.m_activeMenu);"
                + "             activeMenu.m_activeMenu.style.visibility = 'hidden';"
                + "        }"
                + "    }"
                + "    if (item.onmouseout == null) item.onmouseout = OnMouseOut;"
                + "    if (item.m_activeMenu.onmouseout == null) item.m_activeMenu.onmouseout = OnMouseOut;"
                + "    var x, y;"
                + "    if ( !fVert)"
                + "    {"
                + "        x = item.offsetLeft;"
                + "        y = item.offsetTop + item.offsetHeight;"
                + "    }"
                + "    else"
                + "    {"
                + "        x = item.offsetLeft + item.offsetWidth;"
                + "        y = item.offsetTop;"
                + "    }"
                + "    menuObj.style.left = x + \"px\";"
                + "    menuObj.style.top = y + \"px\";"
                + "    menuObj.style.visibility = \"visible\";"
                + "    menuObj.style.zIndex = zBase++;"
                + "    activeMenu = item;"
                + "}"
                + "function ShowSubMenu(event,menuid)"
                + "{"
                + "    var item = getEventTarget(event);"
                + "    if (document.all) item = getBaseElem(item,\"A\",\"MenuItemVert\");"
                + "    var elem = document.getElementById(menuid);"
                + "    var basemenu = getBaseElem(item,\"DIV\",\"menu\");"
                + "    if (basemenu.m_activeMenu != null)"
                + "    {"
                + "        HideSubMenu(basemenu);"
                + "    }"
                + "    basemenu.m_activeMenu = item;"
                + "    if (item.m_subMenu == null)"
                + "    {"
                + "        item.m_subMenu = elem;"
                + "        if (item.m_subMenu.m_fInit == null)"
                + "        {"
                + "            adjustArrows(item.m_subMenu);"
                + "            item.m_subMenu.m_fInit = true;"
                + "        }"
                + "    }"
                + "    if (item.m_subMenu.onmouseout == null)"
                + "        item.m_subMenu.onmouseout = OnMouseOut;"
                + "    var x, y;"
                + "    x = getElemLeft(item) + item.offsetWidth;"
                + "    y = getElemTop(item);"
                + "    var maxX, maxY;"
                + "    maxX = Math.max(document.documentElement.scrollLeft, document.body.scrollLeft);"
                + "    maxX += (document.documentElement.clientWidth != 0 ? document.documentElement.clientWidth : document.body.clientWidth);"
                + "    maxY = Math.max(document.documentElement.scrollTop, document.body.scrollTop);"
                + "    maxY += (document.documentElement.clientHeight != 0 ? document.documentElement.clientHeight : document.body.clientHeight);"
                + "    maxX -= item.m_subMenu.offsetWidth;"
                + "    maxY -= item.m_subMenu.offsetHeight;"
                + "    if (x > maxX)"
                + "        x = Math.max(0,x - item.offsetWidth - item.m_subMenu.offsetWidth + (basemenu.offsetWidth - item.offsetWidth));"
                + "    y = Math.max(0, Math.min(y,maxY));"
                + "    elem.style.left = x + \"px\";"
                + "    elem.style.top = y + \"px\";"
                + "    elem.style.visibility = \"visible\";"
                + "    elem.style.zIndex = zBase++;"
                + "    if (document.all)"
                + "      event.cancelBubble = true;"
                + "    else"
                + "        event.stopPropagation();"
                + "}"
                + "function HideMenu(item)"
                + "{"
                + "    if (item.m_activeMenu != null)"
                + "    {"
                + "        HideSubMenu(item.m_activeMenu);"
                + "        item.m_activeMenu.style.visibility = \"hidden\";"
                + "        item.m_activeMenu.style.zIndex = 0;"
                + "    }"
                + "}"
                + "function HideSubMenu(objMenu)"
                + "{"
                + "    if (objMenu == null || objMenu.m_activeMenu == null) return;"
                + "    if (objMenu.m_activeMenu.m_subMenu != null)"
                + "    {"
                + "        HideSubMenu(objMenu.m_activeMenu.m_subMenu);"
                + "        objMenu.m_activeMenu.m_subMenu.style.visibility = \"hidden\";"
                + "        objMenu.m_activeMenu.m_subMenu.style.zIndex = 0;"
                + "        objMenu.m_activeMenu.m_subMenu = null;"
                + "    }"
                + "    objMenu.m_activeMenu = null;"
                + "}"
                + "function SubMenuHandler(event)"
                + "{"
                + "    var objMenu;"
                + "    objMenu = getEventTarget(event);"
                + "    if (document.all) objMenu = getBaseElem(getEventTarget(event),\"DIV\",\"menu\");"
                + "    if (objMenu.m_activeMenu != null)"
                + "    {"
                + "        HideSubMenu(objMenu);"
                + "    }"
                + "}"                
                + "function OnMouseOver(event,menuId,fVertical)"
                + "{"
                + "   var item = getEventTarget(event);"
                + "   if (activeMenu == null)"
                + "   {"
                + "       ShowMenu(event, menuId,fVertical);"
                + "       return;"
                + "   }"
                + "   if (activeMenu != null && activeMenu != item)"
                + "       ShowMenu(event,menuId,fVertical);"
                + "}"
                + "function OnMouseOut(evt)"
                + "{"
                + "    evt = (evt)?evt:(event)?event:null;"
                + "    var to; "
                + "    if (activeMenu == null)"
                + "        return;"
                + "    if (document.all) "
                + "        to = evt.toElement;"
                + "    else if (evt.relatedTarget != null)"
                + "        to = (evt.relatedTarget.tagName ? evt.relatedTarget : evt.relatedTarget.parentNode);"
                + "    if (getBaseElem(to, \"DIV\", \"menu\") == null)"
                + "    {"
                + "        HideMenu(activeMenu);"
                + "        activeMenu = null;"
                + "    }"
                + "}"
                + "</script>");
            base.OnPreRender(e);
        }

        /// <summary>
        /// Writes a wrapper div with the client id, then a style block whose selectors mostly start
        /// with that id, then every string in m_listMenus in list order.
        /// </summary>
        protected override void Render(HtmlTextWriter output) 
        {
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<style type=\"text/css\"><!-- ");

            // Add some licensing output to finished style script
            sbHtml.Append(
                "\n/*****************************************************"
                + "\n   DraveZa NavMenu 2.0 Server Control"
                + "\n   Copyright 2007 DraveZa, Inc.\n"
                );
            // The registration text sits inside a CSS comment, so it appears only in the page
            // source.
            if (m_licLicense.Registered)
            {
                sbHtml.Append("\tRegistered Copy\n");
            }
            else 
            {
                sbHtml.Append("\tUnregistered trial version. " + m_licLicense.DaysLeft + " days left\n");
                sbHtml.Append("\tInstalled on: " + m_licLicense.LicenseKey + "\n");
            }
                
            sbHtml.Append("*****************************************************/\n");

            // NavMenu and MenuItem styles
            sbHtml.Append("#" + 
                this.ClientID + " div.NavMenu, #" + 
                this.ClientID + " .MenuItemHoriz, #" + 
                this.ClientID + " .MenuItemVert {");
            sbHtml.Append("font-family:");

            // Parse Font.Names in case there are multiple choices
            sbHtml.Append(String.Join(",", this.Font.Names));

            sbHtml.Append(
                "; font-size:" + this.Font.Size + ";" +
                (this.Font.Bold ? "font-weight:bold; " : " ") +
                " color:" + ColorTranslator.ToHtml(this.ForeColor) + "; }");

            sbHtml.Append(
                "#" + this.ClientID + " div.NavMenu { color:" + ColorTranslator.ToHtml(this.ForeColor) + 
                "; background-color:" + ColorTranslator.ToHtml(this.BackColor) + ";");

            // The vertical width matches BuildMenu's padding arithmetic: widest name plus 28
            // pixels.
            if (!Horizontal) 
                sbHtml.Append("width:" + (m_iMaxWidth+28) + "px; ");

            if (this.Border) 
            {
                sbHtml.Append("border-collapse:collapse; border: 2px outset #e0e0e0; border-color: #f0f0f0 #909090 #909090 #f0f0f0;");
            }
            sbHtml.Append("padding: 2px 0px 2px 0px; text-align:left; cursor:default; }");

            sbHtml.Append("#" + this.ClientID + " .MenuItemHoriz {");
            
            // HasLines borrows the WebControl border properties for per-item lines, while the
            // outer border above uses fixed colors.
            if (this.HasLines) 
            {
                sbHtml.Append("border-collapse:collapse; border-style:" + this.BorderStyle + 
                    "; border-color:" + ColorTranslator.ToHtml(this.BorderColor) + 
                    "; border-width:" + this.BorderWidth + 
                    "; ");
            }
            sbHtml.Append("color:" + ColorTranslator.ToHtml(this.ForeColor) + "; cursor: default; left: 0px; top: 0px; margin: 0px; padding: 2px 6px 2px 6px; position: relative; text-decoration: none; z-index: 100; }");

            sbHtml.Append("#" + this.ClientID + " a.MenuItemHoriz:hover, #" +
                this.ClientID + " a.MenuItemVert:hover {");
            sbHtml.Append("background-color:" + ColorTranslator.ToHtml(this.HiLiteBackColor) + 
                "; color:" + ColorTranslator.ToHtml(this.HiLiteText) + "; ");
            // Only the hover rule uses the Cursor setting.
            sbHtml.Append("cursor: " + new CursorTranslator().ToHtml(this.Cursor) + "; ");

            if (this.HiLiteBorder) 
            {
                sbHtml.Append("border-color: #f0f0f0 #909090 #909090 #f0f0f0;");
            }
            sbHtml.Append("}");

            sbHtml.Append("#" + this.ClientID + " a.MenuItemVert {");
            sbHtml.Append("\tbackground-color: transparent;");
            if (this.HasLines) 
            {
                sbHtml.Append("border-collapse:collapse; border-style:" + this.BorderStyle + 
                    "; border-color:" + ColorTranslator.ToHtml(this.BorderColor) + 
                    "; border-width:" + this.BorderWidth + 
                    "; ");
            }
            // Vertical items are block-level and nowrap, so each fills its own row and its padded
            // span stays on one line; the later padding declaration overrides the earlier one.
            sbHtml.Append("color:" + ColorTranslator.ToHtml(this.ForeColor) + "; cursor: default; left: 0px; margin: 0px; padding: 2px 6px 2px 6px; position: relative; text-decoration: none; top: 0px; z-index: 100; display: block; padding: 3px 1em; white-space: nowrap;}");

            sbHtml.Append("#" + this.ClientID + " .separator {" + 
                "  border-top: 1px solid #909090; border-bottom: 1px solid #f0f0f0; margin: 4px 2px;}");
            sbHtml.Append("#" + this.ClientID + " .menu { background-color:" + ColorTranslator.ToHtml(this.BackColor) + "; ");

            if (m_fSubBorder) 
            {
                sbHtml.Append("border-collapse:collapse; border: 2px solid; border-color: #f0f0f0 #909090 #909090 #f0f0f0; ");
            }

            // Submenu divs start hidden and absolutely positioned; the script sets left, top,
            // visibility and z-index when one opens.
            sbHtml.Append("left: 0px; padding: 0px 1px 1px 0px; position: absolute; top: 0px; visibility: hidden; z-index: 101; }");
            sbHtml.Append(".texttag {}");

            // First, try the webdings approach to check if the browser supports it.
            // Some platforms do not have webdings font (i.e. Mac) and the arrows look
            // ugly as a result.
            sbHtml.Append(
                ".arrow {"
                + "\tmargin-right: -.75em;"
                );
            // Must stay in step with the arrow text choice in BuildMenu and BuildSubMenu.
            if (this.Page.Request.Browser.MSDomVersion.Major >= 4)
            {
                sbHtml.Append("font:9pt webdings; line-height:2.5ex;");
            }
            sbHtml.Append("}");

            sbHtml.Append("--></style> ");

            output.Write("<div id=" + this.ClientID + ">");
            output.Write(sbHtml.ToString());

            // Top-level menu first, then submenus, each nested one before the submenu that
            // contains it.
            foreach (String str in this.m_listMenus) 
            {
                output.Write(str);
            }

            output.Write("</div>");
        }
        #endregion

        #region Interface_Overrides

        /// <summary>
        /// Called when the control posts back
        /// </summary>
        /// <param name="eventArgument">args to parse</param>
        public void RaisePostBackEvent(String eventArgument) 
        {
            // Ids exist only for items built during this request's OnLoad; an argument missing
            // from the map, such as one from a page rendered before the XML changed, is ignored.
            CommandEventData data = (CommandEventData) this.m_mapActions[eventArgument];
            if (data == null)
                return;

            // The page calls this after OnLoad, so m_mapActions already holds this request's ids.
            // A handler receives the id, name and value; without one, the value is used as the
            // redirect target.
            if (this.CommandEvent != null) 
            {
                // Launch event handler
                this.CommandEvent(this, 
                    new MenuCommandEventArgs(eventArgument, data.sName, data.sValue));
            }
            else 
            {
                // Response.Redirect with only a URL ends the response, so nothing after it runs
                // for this request.
                Page.Response.Redirect(data.sValue);    
            }
        }
        #endregion
    }
}
