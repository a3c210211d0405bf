/*
 * Reads typed values from XML elements and finds child elements by namespace plus local name.
 */
using System.Globalization;
using System.Xml.Linq;

namespace Elbetra.Shared.Util.Extensions;

public static class XmlExtensions
{
	/// <summary>
	/// Dates parse with the current culture, while decimals below use the invariant culture, so
	/// "1.5" always means one and a half.
	/// </summary>
	public static DateTime GetDate(this XElement source) => DateTime.Parse(source.Value);
	public static decimal GetDecimal(this XElement source) => decimal.Parse(source.Value, CultureInfo.InvariantCulture);
	public static XElement? Element(this XElement source, XNamespace ns, string name) => source.Element(ns + name);
	public static IEnumerable<XElement> Elements(this XElement source, XNamespace ns, string name) => source.Elements(ns + name);
}
