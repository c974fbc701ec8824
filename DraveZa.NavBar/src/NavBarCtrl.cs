using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Xml;
using System.Drawing;
using System.Drawing.Design; 
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using EnvDTE;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace DraveZa.NavBar
{

#region Type Enumerations
public enum BulletType
{
	None,
	Normal,
	Arrow
}

///<summary>
/// Styles used for the edge of buttons.
///</summary>
public enum ButtonEdgeType
{
	Raised,
	Flat,
	Recessed
}

///<summary>
///All Supported Cursor styles.
///</summary>
public enum CursorType
{
	Default,
	Pointer
}

public enum TextDecorationType
{
    None,
    UnderLine,
    OverLine,
    LineThrough,
    Blink
}
#endregion

#region NavBar server component
///<summary>
/// Class representing the NavBarCtrl menu server control.
///</summary>
[ToolboxData("<{0}:NavBarCtrl runat=server></{0}:NavBarCtrl>")]
[DefaultProperty("XMLSource")]
[Designer(typeof(NavBarDesigner))]
[LicenseProvider(typeof(TrialLicenseProvider))]
[DefaultEvent("CommandEvent")]
public class NavBarCtrl : WebControl, IPostBackEventHandler
{
	private string				m_sSource;
	private Color				m_cHiLiteColor;
	private Color				m_cHiLiteText;
	private StringBuilder		m_sbBar;

	private bool				m_fBorder;
	private bool				m_fHiliteBack;
	private bool				m_fHorizontal;

	private NameValueCollection	m_mapActions;

	private ButtonEdgeType		m_enumButtonEdge;
	private ButtonEdgeType		m_enumHiLiteButtonEdge;
	private ButtonEdgeType		m_enumHiLiteTextMovement;
	private	CursorType			m_enumCursor;
	private TextDecorationType	m_enumTextDecoration;
	private BulletType			m_enumBullet;

	TrialLicense m_licLicense ;

	// Raised when the user clicks a menu item
	public event System.EventHandler SelChanged;

	///<summary>
	/// NavBarCtrl constructor
	///</summary>
	public NavBarCtrl() : base()
	{
		// Validation runs first so that construction fails before any state is set up when no
		// licence is granted.
		this.m_licLicense = 
			LicenseManager.Validate( typeof( NavBarCtrl ), this ) as TrialLicense;

		//Initialize default properties
		m_fBorder = false;
		m_fHiliteBack = false;
		m_fHorizontal = false;
		
		m_enumButtonEdge = ButtonEdgeType.Raised;
		m_enumHiLiteButtonEdge = ButtonEdgeType.Recessed;
		m_enumHiLiteTextMovement = ButtonEdgeType.Flat;
		m_enumCursor = CursorType.Pointer;
		BorderColor = Color.Black;
		m_enumTextDecoration = TextDecorationType.None;
	}

	#region NavBar documentation
	///<summary>
	/// Edge of normal buttons.
	///</summary>
	[Description("Type of edge around buttons.")]
	[Category("Appearance")]
	public ButtonEdgeType ButtonEdge
	{
		get {return m_enumButtonEdge;}
		set {m_enumButtonEdge = value;}
	}

	///<summary>
	/// Edge of highlighted buttons.
	///</summary>
	[Description("Type of edge around highlighted buttons.")]
	[Category("Appearance")]
	public ButtonEdgeType HiLiteButtonEdge
	{
		get {return m_enumHiLiteButtonEdge;}
		set {m_enumHiLiteButtonEdge = value;}
	}

	///<summary>
	/// Text position of highlighted items
	///</summary>
	[Description("How highligted text is positioned.")]
	[Category("Appearance")]
	public ButtonEdgeType HiLiteTextMovement
	{
		get {return m_enumHiLiteTextMovement;}
		set {m_enumHiLiteTextMovement = value;}
	}

	///<summary>
	/// Button cursor type
	///</summary>
	[Description("Style of mouse cursor.")]
	[Category("Appearance")]
	public CursorType Cursor
	{
		get { return m_enumCursor;}
		set { m_enumCursor = value;}
	}

	///<summary>
	/// Text decoration for links.
	///</summary>
	[Category("Appearance")]
	[Description("Text decoration for links.")]
	public TextDecorationType TextDecoration
	{
		get {return m_enumTextDecoration;}
		set {m_enumTextDecoration = value;}
	}

	///<summary>
	/// Bullet type.
	///</summary>
	[Category("Appearance")]
	[Description("Bullet type.")]
	public BulletType Bullets
	{
		get {return m_enumBullet;}
		set {m_enumBullet = value;}
	}

	///<summary>
	/// Background color for highlighted items.
	///</summary>
	[Category("Appearance")]
	[Description("Background color for highlighted items.")]
	public Color HiLite
	{
		get {return m_cHiLiteColor;}
		set {m_cHiLiteColor = value;}
	}

	///<summary>
	/// Text color for highlighted items.
	///</summary>
	[Description("Color of highlighted text.")]
	[Category("Appearance")]
	public Color HiLiteText
	{
		get {return m_cHiLiteText;}
		set {m_cHiLiteText = value;}
	}


	///<summary>
	/// Source (xml file) for the menu data.
	///</summary>
	[Editor("System.Web.UI.Design.XmlUrlEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
	[Description("Specifies the menu items.")]
	[Category("Data")]
	public string XMLSource
	{
		get {return m_sSource;}
		set {m_sSource = value;}
	}

	///<summary>
	/// Display border around entire navigation bar.
	///</summary>
	[Category("Appearance")]
	[Description("Display a border around top level menu.")]
	public bool Border
	{
		get {return m_fBorder;}
		set {m_fBorder = value;}
	}

	public bool HiLiteBack
	{
		get {return m_fHiliteBack;}
		set {m_fHiliteBack = value;}
	}

	///<summary>
	/// Display the navigation bar horizontally.
	///</summary>
	[Description("Display menu horizontally.")]
	[Category("Appearance")]
	public bool Horizontal
	{
		get {return m_fHorizontal;}
		set {m_fHorizontal = value;}
	}

	#endregion

	#region NavBar public members
	///<summary>
	/// Optional way to save the currently selected item in ViewState
	///</summary>
	public string CurSel
	{
		// ViewState holds null until set, so the getter returns an empty string.
		get { return (string)ViewState["CurSel"] ?? "";}
		set { ViewState["CurSel"] = value;}
	}
	#endregion

	#region NavBar overrides and internal implementation
	///<summary>
	/// Load the XML source and create the menu system.
	///</summary>
	protected override void OnLoad(EventArgs e)
	{
		// Initialize the action mapping
		m_mapActions = new NameValueCollection(); 

		// Load the XML data to build the NavBar
		if (m_sSource != null)
		{			
			XmlDocument docSrc = new XmlDocument();
			// Clearing the resolver prevents external DTDs and entities in the menu file from
			// being fetched.
			docSrc.XmlResolver = null;
			docSrc.Load(Page.Server.MapPath(m_sSource));
			
			BuildMenu(docSrc.DocumentElement);
	
		}
		base.OnLoad(e);
	}

	/// <summary>
	/// Builds the menu markup once per load; Render only writes it. Items need child nodes,
	/// separators are empty divs, and an empty root leaves no wrapping div.
	/// </summary>
	private void BuildMenu(XmlNode node)
	{
		m_sbBar = new StringBuilder();
		if (node.HasChildNodes)
		{
			// The ClientID is used as the CSS class so that the styles written by Render apply
			// only to this control instance.
			m_sbBar.Append("<div class=\"" + ClientID + "\">");
			foreach(XmlNode n in node.ChildNodes)
			{
				if (n.Name == "item")
				{
					bool fHeader = false;
					if (n.Attributes["type"] != null)
					{
						if (n.Attributes["type"].InnerText == "header")
						{
							fHeader = true;
						}
						if (n.Attributes["type"].InnerText == "separator")
						{
							// Separators are vertical-only; in a horizontal bar they are dropped
							// entirely.
							if (Horizontal)
								continue;

							m_sbBar.Append("<div class=\"separator\"></div>");
							continue;
						}
					}
				
					if (n.HasChildNodes)
					{
						string sText = n["name"] != null ? n["name"].InnerText : null;
						string sAction = n["value"] != null ? n["value"].InnerText : null;

						// Save the action in the mapping
						m_mapActions.Add(sText, sAction);

						// Items without a value render as non-clickable spans; headers get the
						// bold navHeader class.
						if (sAction != null)
						{
							m_sbBar.Append("<a class=\"navButton\" href=\"");
							m_sbBar.Append(sAction);
							m_sbBar.Append("\">");
						}
						else 
						{
							m_sbBar.Append("<span class=\"");
							if (fHeader)
							{
								m_sbBar.Append("navHeader");
							}
							else
							{
								m_sbBar.Append("navButton");
							}
							m_sbBar.Append("\" >");
						}	
					
						// bullet
						if (!fHeader)
						{
							switch(Bullets)
							{
								case BulletType.Normal:
									m_sbBar.Append("&#x2022; ");
									break;
								case BulletType.Arrow:
									m_sbBar.Append("&#x25BA; ");
									break;
							}
						}

						// Item text and action are written without HTML encoding, so the XML
						// content goes into the page as it is.
						m_sbBar.Append(sText);
							
						if (sAction != null)
						{
							m_sbBar.Append("</a>");
						}
						else
						{
							m_sbBar.Append("</span>");
						}
					}
				}
			}
			m_sbBar.Append("</div>");
		}
	}

	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
	}

	protected override void Render(HtmlTextWriter output)
	{
		StringBuilder styles = new StringBuilder();
			  
		styles.Append("<STYLE TYPE=\"text/css\"><!--");
		styles.Append("\n/*****************************************************\n   DraveZa NavBar 2.0 Server Control\n   Copyright 2007 DraveZa, Inc.\n");
		// Render relies on the licence set in the constructor; Validate throws rather than leaving
		// it null when no licence is granted.
		if(m_licLicense.Registered == true)
			styles.Append("\tRegistered Copy\n");
		else
		{
			styles.Append("\tUnregistered trial version. " + m_licLicense.DaysLeft.ToString() + " days left\n");
			styles.Append("\tInstalled on: " + m_licLicense.LicenseKey.ToString() + "\n");
           	
		}

		styles.Append("*****************************************************/\n");

		styles.Append("div." + ClientID + " {");     
		styles.Append("font-family:");
		styles.Append(string.Join(",", Font.Names));
		styles.Append(";font-size:" + Font.Size + ";" + (Font.Bold == true ? "font-weight:bold;" : " "));
		styles.Append("color:" + System.Drawing.ColorTranslator.ToHtml(ForeColor) + 
			";background-color:" + System.Drawing.ColorTranslator.ToHtml(BackColor) + ";");
		if(Horizontal == false)
		{
			styles.Append("width: " + Width + ";");
		}
		else
		{
			styles.Append("padding:3px 0px 3px 0px;margin:0px;");
		}
		styles.Append("text-align: left;}");
		styles.Append("div." + ClientID + " a.navButton, " + 
			"div." + ClientID + " span.navButton, " +  
			"div." + ClientID + " span.navHeader{");
		styles.Append("background-color:" + System.Drawing.ColorTranslator.ToHtml(BackColor) + 
			";color:" + System.Drawing.ColorTranslator.ToHtml(ForeColor) + ";");
		// The highlight edges use light top-left and dark bottom-right for Raised, and the reverse
		// for Recessed. The Border colour applies only when the edge is Flat.
		if (m_enumButtonEdge == ButtonEdgeType.Raised)
		{
			styles.Append("border:1px solid #f0f0f0; border-color:#f0f0f0 #909090 #909090 #f0f0f0;");
		}
		else if (m_enumButtonEdge == ButtonEdgeType.Recessed)
		{
			styles.Append("border:1px solid #f0f0f0; border-color:#909090 #f0f0f0 #f0f0f0 #909090;");
		}
		else if (Border)
		{
			styles.Append("border:1px solid " + System.Drawing.ColorTranslator.ToHtml(BorderColor) + ";");
		}
			
		if (Horizontal == false)
		{
			styles.Append("display: block;");
		}

		styles.Append("cursor:default;top:0px;left:0px;margin:0px;padding:2px 6px 2px 6px;position:relative;text-decoration:none;z-index:100;}");

		styles.Append("div." + ClientID + " span.navHeader {");
		styles.Append("font-weight:bold;}");

		// Set decoration
		if (TextDecoration != TextDecorationType.None)
		{
			styles.Append("div." + ClientID + " a.navButton:hover {");
			styles.Append("background-color:" + System.Drawing.ColorTranslator.ToHtml(HiLite) + 
				";color:" + System.Drawing.ColorTranslator.ToHtml(HiLiteText) + ";");
			styles.Append("text-decoration:" + (TextDecoration == TextDecorationType.None ? "none" :
				TextDecoration == TextDecorationType.UnderLine ? "underline" :
				TextDecoration == TextDecorationType.OverLine ? "overline" :
				TextDecoration == TextDecorationType.LineThrough ? "line-through" :
				TextDecoration == TextDecorationType.Blink ? "blink" : "")
				+ ";");
		}
		else
		{
			styles.Append("div." + ClientID + " a.navButton:hover {" );
			styles.Append("background-color:" + System.Drawing.ColorTranslator.ToHtml(HiLite) +
				";color:" + System.Drawing.ColorTranslator.ToHtml(HiLiteText) +
				";text-decoration:none;");
		}
		// Set text position so the text appears to move on mouse over
		switch (m_enumHiLiteTextMovement)
		{
			case ButtonEdgeType.Recessed:
				styles.Append("padding: 3px 7px 1px 5px;");
				break;
			case ButtonEdgeType.Raised:
				styles.Append("padding: 1px 5px 3px 7px;");
				break;
			case ButtonEdgeType.Flat:
				break;
		}
		// Border 
		if (m_enumHiLiteButtonEdge == ButtonEdgeType.Raised)
		{
			styles.Append("border-color: #f0f0f0 #909090 #909090 #f0f0f0;");
		}
		else if (m_enumHiLiteButtonEdge == ButtonEdgeType.Recessed)
		{
			styles.Append("border-color: #909090 #f0f0f0 #f0f0f0 #909090;");
		}
		else
		{
			styles.Append("border-color: " + System.Drawing.ColorTranslator.ToHtml(HiLite) + ";");
		}
		// Cursor
		styles.Append("cursor: " + Cursor + ";}");

		// Draw separators between groups
		if (Horizontal == false)
		{
			styles.Append("div." + ClientID + " .separator { " + 
				" border-top: 1px solid #909090; border-bottom: 1px solid #f0f0f0; margin: 4px 2px;}");
		}

		styles.Append("--></STYLE>\n");

		output.Write(styles.ToString());
		if (m_sbBar != null)
			output.Write(m_sbBar.ToString());
	}

	///<summary>
	/// Post back to the selected URL.
	///</summary>
	public void RaisePostBackEvent(String eventArgument) 
	{ 
		// When a handler is attached, it replaces the redirect; the argument is not passed to it.
		if (SelChanged != null) 
		{ 
			SelChanged(this,new EventArgs());
			return;
		}

		// Redirects to the action mapped to the argument's item name; an unknown name, such as one
		// from a page rendered before the XML changed, is ignored.
		string sAction = m_mapActions[eventArgument];
		if (sAction != null)
			Page.Response.Redirect(sAction); 
	} 
	#endregion
}
#endregion

#region Licensing
///<summary>
/// This class represents a Trial version license.
///</summary>
public class TrialLicense : License
{
	private DateTime m_installDate;
	private bool m_fRegistered;
	private int m_iDays;
	private string m_sID;
	
	///<summary>
	/// Default constructor used.
	///</summary>
	public TrialLicense()
	{
		m_installDate = DateTime.Now;
	}

	///<summary>
	/// Constructs a Trial license from an installation date.
	///</summary>
	///<param name="installDate">Date the trial version was installed.</param>
	public TrialLicense(DateTime installDate)
	{
		m_installDate = installDate;
	}

	public DateTime InstallDate
	{
		get {return m_installDate;}
		set {m_installDate = value;}
	}

	///<summary>
	/// Is the installed copy a registered version?
	///</summary>
	public bool Registered
	{
		get {return m_fRegistered;}
		set {m_fRegistered = value;}
	}
	
	///<summary>
	/// Number of days the product can be used before the trial version expires.
	///</summary>
	public int Days
	{
		get {return m_iDays;}
		set {m_iDays = value;}
	}
	
	///<summary>
	/// Number of days remaining before the trial version expires.
	///</summary>
	public int DaysLeft
	{
		get 
		{
			TimeSpan span = DateTime.Now.Subtract(m_installDate);
			// Whole days elapsed since install are subtracted, so a partial day does not count:
			// with Days 30 and 29.9 days elapsed, span.Days is 29 and one day is left.
			return (m_iDays - span.Days);
		}
	}
	
	///<summary>
	/// ID of the trial version installed. This is used for support purposes.
	///</summary>
	public string ID
	{
		get {return m_sID;}
		set {m_sID = value;}
	}
	
	public override string LicenseKey
	{
		get {return m_installDate.ToString();}
	}

	public override void Dispose()
	{
	}
}

///<summary>
/// Thrown when the license information is invalid.
///</summary>
public class InvalidLicenseException : Exception
{
	public InvalidLicenseException(string sMessage) : base (sMessage)
	{
	}
}
///<summary>
/// This class returns the appropriate license version.
///</summary>
public class TrialLicenseProvider : LicenseProvider
{
	///<summary>
	/// Return the appropriate license, Trial or Registered given a control.
	///</summary>
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
	{
		TrialLicense lic = null;
		// At design time a fresh trial licence is granted without reading any file, so DaysLeft
		// there depends only on Days, which is zero unless set.
		if (context.UsageMode == LicenseUsageMode.Designtime)
		{
			lic = new TrialLicense();
		}
		else
		{
			// Get data from the license file for this type
			Stream licenseStream = GetLicenseStream(type);
			if(licenseStream != null)
			{
				// Get the decryption key (placeholder)
				byte[] decryptionKey = new byte [32];
	          	 	
				RijndaelManaged decryptor = new RijndaelManaged();
				decryptor.Key = decryptionKey;
				decryptor.Mode = CipherMode.CBC;
				// BlockSize must be set before IV, because the IV length has to match the block
				// size: 256 bits is 32 bytes, the same length as the key array.
				decryptor.BlockSize = 256;
				decryptor.IV = decryptionKey;
				ICryptoTransform transform = decryptor.CreateDecryptor();
				Stream decryptedStream = new CryptoStream(licenseStream, transform, CryptoStreamMode.Read);
				StreamReader encryptedStream = new StreamReader(decryptedStream);
				String sLicenseData = encryptedStream.ReadToEnd();

				try
				{
					lic = new TrialLicense();

					// Extract the license value
					XmlDocument docLicense = new XmlDocument();
					docLicense.XmlResolver = null;
					docLicense.LoadXml(sLicenseData);
	           
					// Only a document whose root element is named License is accepted; any other
					// root is rejected.
					if (docLicense.DocumentElement.Name != "License")
						throw new InvalidLicenseException("Invalid License information");

					// The serial and type attributes are required; if either is missing, the null
					// attribute throws an exception that the XmlException handler does not catch.
					lic.ID = docLicense.DocumentElement.Attributes["serial"].Value;
					if(docLicense.DocumentElement.Attributes["type"].Value == "Registered")
					{
						lic.Registered = true;
					}
					else
					{
						foreach(XmlNode node in docLicense.DocumentElement.ChildNodes)
						{
							if(node.Name == "Duration")
							{
								// A Duration or InstallDate that cannot be parsed throws a
								// FormatException, which also escapes the XmlException handler.
								lic.Days = int.Parse(node.InnerText);
							}
							else if(node.Name == "InstallDate")
							{
								lic.InstallDate = DateTime.Parse(node.InnerText);
							}
						}

						// Zero or negative days left means no licence is returned, so
						// LicenseManager.Validate in the control constructor fails at run time.
						if(lic.DaysLeft <= 0)
						{
							return null;
						}

					}
				}
				catch (XmlException)
				{	// Got an exception when we tried to load the license information.
					// So the license data must have been corrupted, so we dont grant 
					// a license in this case.
					return null;
				}
			}
		}

		return lic;
	}

	public Stream GetLicenseStream(Type type)
	{
		Stream licenseStream = null;
		string sDLLName = type.Assembly.GetName().Name;
		string sDllVersion = type.Assembly.GetName().Version.ToString();
		string sInstallPath = string.Empty;

		// Look for license representing above information
		// First look under the install path from the registry,
		// then relative to the web application
		try
		{
			RegistryKey regSoftKey = Registry.LocalMachine.OpenSubKey(@"Software\DraveZa\NavBarCtrl");
			if (regSoftKey != null)
			{
				sInstallPath = (string) regSoftKey.GetValue("InstallPath");
			}
		}
		catch (Exception )
		{
		}

		// look for license with format:
		// [InstallPath]licenses\[AssemblyName]\[Version]\[TypeName].lic
		string strLicenseFile = null;
		// The registry path is prefixed directly, so it must end in a path separator. With no
		// registry entry, the path stays relative and is resolved against the web application
		// below.
		strLicenseFile = sInstallPath + @"licenses\" + sDLLName + @"\" + sDllVersion + @"\" + type.FullName + ".lic";
		try
		{	
			if(File.Exists(strLicenseFile))
			{
				licenseStream = new FileStream(strLicenseFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			else
			{
				// The fallback requires an HTTP context; outside a request this throws, the catch
				// swallows it, and null is returned.
				strLicenseFile = HttpContext.Current.Server.MapPath(strLicenseFile);
				licenseStream = new FileStream(strLicenseFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
		}
		catch
		{
			strLicenseFile = null;
		}
		return licenseStream;

	}

	[DllImport("Kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
	private static extern bool GetVolumeInformation(
		string RootPathName, 
		StringBuilder VolumeNameBuffer, 
		int VolumeNameSize,
		out uint VolumeSerialNumber,
		out uint MaximumComponentLength, 
		out uint FileSystemFlags, 
		StringBuilder FileSystemNameBuffer,
		int nFileSystemNameSize);
	
	private uint GetCode()
	{
		StringBuilder sysNameBuffer = new StringBuilder(256);
		StringBuilder fileSystemName = new StringBuilder(256);
		uint code, maxComponentLength, sysFlags;

		GetVolumeInformation(
			"C:\\", 
			sysNameBuffer, 
			sysNameBuffer.Capacity, 
			out code, 
			out maxComponentLength,
			out sysFlags, 
			fileSystemName,
			fileSystemName.Capacity);
		return code;
	}
}
#endregion

#region Designer
///<summary>
///Base class for design-time controls.
///</summary>
public class ControlDesignerBase : ControlDesigner
{
	protected string m_sDocPath;
	protected string m_sSolution;
	protected _DTE m_dte;

	//The DLLImport to Get the Object Table Reference
	[DllImport("ole32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public static extern int GetRunningObjectTable(Int32 reserved, out IRunningObjectTable prot);
           
	[DllImport("ole32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public static extern int CreateBindCtx(Int32 reserved, out IBindCtx ppbc);

	public ControlDesignerBase()
	{
	}

	public override void Initialize(IComponent component)
	{
		base.Initialize (component);

		//get the DTE, so we can get basic commands, document list info etc
		string progID = "!VisualStudio.DTE.8.0:" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString();

		m_dte = GetMSDEVFromGIT(progID) as _DTE;
		// Without a matching IDE or an active document, the paths stay unknown.
		if (m_dte == null)
			return;
		if (m_dte.ActiveDocument != null)
			m_sDocPath = m_dte.ActiveDocument.Path;
		m_sSolution = m_dte.Solution.FullName;
	}

	public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
	{
		base.InitializeNewComponent(defaultValues);

		//get the DTE, so we can get basic commands, document list info etc
		string progID = "!VisualStudio.DTE.8.0:" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString();

		m_dte = GetMSDEVFromGIT(progID) as _DTE;
		// Without a matching IDE or an active document, the paths stay unknown.
		if (m_dte == null)
			return;
		if (m_dte.ActiveDocument != null)
			m_sDocPath = m_dte.ActiveDocument.Path;
		m_sSolution = m_dte.Solution.FullName;
	}

	public object GetMSDEVFromGIT(string strProgID)
	{
		IRunningObjectTable runningObjectTable;
		GetRunningObjectTable(0, out runningObjectTable);

		IEnumMoniker enumMoniker;
		runningObjectTable.EnumRunning(out enumMoniker);
		enumMoniker.Reset();

		IntPtr fetched = IntPtr.Zero;
		IMoniker[] moniker = new IMoniker[1];
		// Monikers are fetched one at a time; a return value of 0 (S_OK) means one was fetched,
		// and anything else ends the walk.
		while (enumMoniker.Next(1, moniker, fetched) == 0)
		{
			IBindCtx bindCtx;
			CreateBindCtx(0, out bindCtx);
			string displayName;
			moniker[0].GetDisplayName(bindCtx, null, out displayName);

			// The running object table entry for the IDE carries the process id, so this binds to
			// the instance hosting this designer and not to another open instance.
			if (displayName == strProgID)
			{
				object comObject;
				runningObjectTable.GetObject(moniker[0], out comObject);
				return comObject;
			}
		}
		// Null is returned when no match is found.
		return null;
	}

	/// <summary>
	/// The file an XMLSource names at design time: an application-relative one ("~/...", as the
	/// URL editor writes it) is mapped by the web application, as Server.MapPath does at run time;
	/// any other is joined to the active document's folder.
	/// </summary>
	protected string MapSourcePath(string sSource)
	{
		if (sSource.StartsWith("~"))
			return ((IWebApplication) GetService(typeof(IWebApplication))).GetProjectItemFromUrl(sSource).PhysicalPath;
		return m_sDocPath + sSource;
	}
}

///<summary>
/// Design-time class for NavBarCtrl.
///</summary>
public class NavBarDesigner : ControlDesignerBase
{
	public NavBarDesigner()
	{
	}

	public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
	{
		// Default processing first
		base.OnComponentChanged (sender, ce);
		// We need to re-initialize the component to make sure we get up-to-date info.
		InitializeNewComponent(null);
        
		// Raise an event so VS updates the visual design window
		UpdateDesignTimeHtml();
	}

	public override string GetDesignTimeHtml()
	{
		NavBarCtrl ctrlButtons = (NavBarCtrl) Component;
		
		// Show some default HTML markup if we don't have any sources
		if ((ctrlButtons.XMLSource != null) && ctrlButtons.XMLSource != "")
		{
			StringBuilder sbHtml = new StringBuilder();
			
			try
			{
				XmlDocument docSrc = new XmlDocument();
				docSrc.XmlResolver = null;
				docSrc.Load (MapSourcePath(ctrlButtons.XMLSource));

				if (docSrc.DocumentElement.HasChildNodes)
				{
					string sFont = "font-family:" + ctrlButtons.Font.Name + 
						"; font-size:" + ctrlButtons.Font.Size +
						"; font-style: normal;" + 
						(ctrlButtons.Font.Bold == true ? "font-weight:bold; " : " ") +
						" color:" + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.ForeColor);

					sbHtml.Append("<div style=\"");
					sbHtml.Append(sFont);
					sbHtml.Append(";color:" + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.ForeColor) +
						";background-color:" + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.BackColor) +
						";");
					if (ctrlButtons.Horizontal == false)
					{
						sbHtml.Append("width: " + ctrlButtons.Width + ";");
					}
					else
					{
						sbHtml.Append("padding: 3px 0px 3px 0px; margin: 0px;");
					}
					sbHtml.Append("text-align: left;");
					sbHtml.Append("\">");

					foreach(XmlNode n in docSrc.DocumentElement.ChildNodes)
					{
						if (n.Name == "item")
						{
							bool fHeader = false;
							if (n.Attributes["type"] != null)
							{
								if (n.Attributes["type"].InnerText == "header")
								{
									fHeader = true;
								}
								if (n.Attributes["type"].InnerText == "separator")
								{
									// In the preview a separator is drawn in both orientations,
									// while at run time it is skipped when the menu is horizontal.
									sbHtml.Append("<div style=\"border-top: 1px solid #909090; border-bottom: 1px solid #f0f0f0; margin: 4px 2px;\" />");
									continue;
								}
							}
				        
							if (n.HasChildNodes)
							{
								string sText = n["name"] != null ? n["name"].InnerText : null;
								string sAction = n["value"] != null ? n["value"].InnerText : null;

								sbHtml.Append("<a href=\"");
								sbHtml.Append(sAction);
								sbHtml.Append("\" style=\"");
								sbHtml.Append("background-color:" + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.BackColor) +
									";color:" + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.ForeColor) + ";");
								if (ctrlButtons.ButtonEdge == ButtonEdgeType.Raised)
								{
									sbHtml.Append("border: 1px solid #f0f0f0; border-color: #f0f0f0 #909090 #909090 #f0f0f0;");
								}
								else if (ctrlButtons.ButtonEdge == ButtonEdgeType.Recessed)
								{
									sbHtml.Append("border: 1px solid #f0f0f0; border-color: #909090 #f0f0f0 #f0f0f0 #909090;");
								}
								else if (ctrlButtons.Border)
								{
									sbHtml.Append("border: 1px solid " + System.Drawing.ColorTranslator.ToHtml(ctrlButtons.BorderColor) + ";");
								}
	
								if (ctrlButtons.Horizontal == false)
								{
									sbHtml.Append("display: block;");
								}
							
								if (fHeader)
								{
									sbHtml.Append("font-weight:bold;");
								}
								sbHtml.Append("cursor: default;" + 
									"\ttop: 0px; left: 0px; margin: 0px;" + 
									" padding: 2px 6px 2px 6px;" + 
									" position: relative;" + 
									" text-decoration: none; z-index: 100;");
								sbHtml.Append("\">");

								// bullet
								if (fHeader  == false)
								{
									switch(ctrlButtons.Bullets)
									{
										case BulletType.Normal:
											sbHtml.Append("&#x2022; ");
											break;
										case BulletType.Arrow:
											sbHtml.Append("&#x25BA; ");
											break;
									}
								}

								sbHtml.Append(sText);
								sbHtml.Append("</a>");
							}
						}
					}

					sbHtml.Append("</div>");
		            
				}
				
				return sbHtml.ToString();
			}
			catch (XmlException xml)
			{
				// Error encountered while parsing XML file
				return xml.GetType().Name + ": " + xml.ToString();
			}
			catch (Exception exc)
			{
				// Returning the error as the markup shows the failure and the document path in the
				// design surface instead of breaking the designer.
				return exc.GetType().Name + ": " + exc.Message + m_sDocPath;
			}
		}

		// This placeholder is shown whenever XMLSource is null or empty, so the design surface is
		// never blank.
		return "Set XMLSource property.";
	}
}
#endregion
}
