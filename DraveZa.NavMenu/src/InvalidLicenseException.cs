using System;

namespace DraveZa.NavMenu 
{
	/// <summary>
	/// Exception raised when the runtime license
	/// of the control is invalid.
	/// </summary>
	public class InvalidLicenseException : Exception 
	{
		public InvalidLicenseException(String sMessage):base(sMessage) 
		{		
		}
	}
}
