/*
 * Turns a cursor setting into a CSS cursor keyword, and any value without its own case becomes
 * default.
 */
using DraveZa.NavBar;

namespace DraveZa.NavMenu 
{
	internal class CursorTranslator 
	{
		public string ToHtml(CursorType cur) 
		{
			switch(cur) 
			{
				case CursorType.Default:
					return "default";
				case CursorType.Pointer:
					return "pointer";						
				default:
					return "default";
			}

		}
	}
}
