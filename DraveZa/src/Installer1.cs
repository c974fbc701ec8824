using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Management;

namespace DraveZa
{
	[RunInstaller(true)]
	public class Installer1 : System.Configuration.Install.Installer
	{
		private System.ComponentModel.Container components = null;
		private byte[]	m_keyBytes = new byte[32];

		public Installer1()
		{
			// This call is required by the Designer.
			InitializeComponent();

		}

		// Add our license writing code
		public override void Install(IDictionary stateSaver) 
		{
			string sPath = Context.Parameters["Path"] + "\\licenses\\NavMenuCtrl\\2.0.1002.0";
			System.IO.Directory.CreateDirectory(sPath);
			sPath += "\\DraveZa.NavMenu.NavMenuCtrl.lic";
			if (!File.Exists(sPath))
			{
				string sData = GetLicenseString(60);
				WriteLicenseFile(sPath, sData);
			}

			sPath = Context.Parameters["Path"] + "\\licenses\\NavBarCtrl\\2.0.1002.0";
			System.IO.Directory.CreateDirectory(sPath);
			sPath += "\\DraveZa.NavBar.NavBarCtrl.lic";
			if (!File.Exists(sPath))
			{
				string sData = GetLicenseString(60);
				WriteLicenseFile(sPath, sData);
			}
		
		}

		private string GetLicenseString(int iDays)
		{
			// Write out our license data
			MemoryStream ms = new MemoryStream();			
			XmlTextWriter writer = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;  
			writer.Indentation = 4;  
			writer.WriteStartDocument();  
			writer.WriteStartElement("License");  

            string sSN = "";
		    ManagementObject mo = new ManagementObject(@"Win32_Logicaldisk=""" + "C:" + @"""");  
            sSN = mo.Properties["VolumeSerialNumber"].Value.ToString();	

	        writer.WriteAttributeString("serial", sSN);
	        writer.WriteAttributeString("type", "Trial");

	        DateTime dtInstallDate;
	        dtInstallDate = System.DateTime.Now;
	        writer.WriteElementString("InstallDate", dtInstallDate.ToString());
	        writer.WriteElementString("Duration", iDays.ToString());

	        writer.WriteEndElement();
	        writer.Flush();  
	        ms.Position = 0;
			StreamReader sw = new StreamReader(ms);
			string sData = sw.ReadToEnd();
			return sData;
		}

		private void WriteLicenseFile(string sPath, string sData)
		{
			// Encrypt it
			FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write, FileShare.None);
			
			RijndaelManaged RMCrypto = new RijndaelManaged();
			RMCrypto.Key = m_keyBytes;
			RMCrypto.Mode = CipherMode.CBC;
			RMCrypto.BlockSize = 256;
			RMCrypto.IV = m_keyBytes;

			ICryptoTransform desencrypt = RMCrypto.CreateEncryptor();
			Stream cryptostreamEncr = new CryptoStream(fs, desencrypt, CryptoStreamMode.Write);
			StreamWriter sw = new StreamWriter(cryptostreamEncr);
			
			sw.Write(sData);
			sw.Flush();
			sw.Close();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	
		#endregion
	}
}
