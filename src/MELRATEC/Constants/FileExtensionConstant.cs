/*
 * Extension strings matching the Xml and Json Description texts in FileExtension.
 */
namespace MELRATEC.Constants
{
	public static class FileExtensionConstant
	{
		public const string XML_FORMAT = ".xml";
		public const string JSON_FORMAT = ".json";
	}
}
