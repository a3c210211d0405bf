using HeyRed.Mime;

namespace Elbetra.Shared.Util.Common;

public static class MimeType
{
	/// <summary>
	/// The file extension with its leading dot, e.g. "application/pdf" gives ".pdf".
	/// </summary>
	public static string GetExtension(string mimeType) => $".{MimeTypesMap.GetExtension(mimeType)}";
}
