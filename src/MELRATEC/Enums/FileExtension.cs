/*
 * File types whose Description attribute holds the extension text.
 */
using System.ComponentModel;

namespace MELRATEC.Enums
{
	public enum FileExtension
	{	
		[Description("Default")]
		Default = 0,
		[Description(".xml")]
		Xml = 1, 
		[Description(".json")]
		Json = 2
	}
}
