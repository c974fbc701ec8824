/*
 * Carries a clicked menu item's generated id, name and value to CommandEvent handlers, with the
 * item's value held as Command; the constructor fills all three through the property setters.
 */
using System;

namespace DraveZa.NavMenu 
{
	public class MenuCommandEventArgs : EventArgs
	{
		private String m_sId;
		private String m_sName;
		private String m_sCommand;

		public MenuCommandEventArgs(String sId, String sName, String sCommand) 
		{
			Id=sId;
			Name=sName;
			Command=sCommand;
		}

		public String Id 
		{
			get 
			{
				return m_sId;
			}
			set 
			{
				m_sId=value;
			}
		}

		public String Name 
		{
			get 
			{
				return m_sName;
			}
			set 
			{
				m_sName = value;
			}
		}

		public String Command 
		{
			get 
			{
				return m_sCommand;
			}
			set 
			{
				m_sCommand= value;
			}
		}
	}
}
