// Stand-in for the Flurl.Http.Xml package (not served here): the GET that reads the body as XML.
using System.Xml.Linq;

namespace Flurl.Http.Xml;

public static class XmlExtensions
{
    public static async Task<XDocument> GetXDocumentAsync(this IFlurlRequest request, CancellationToken cancellationToken = default)
    {
        await using var stream = await request.GetStreamAsync(cancellationToken: cancellationToken);
        return await XDocument.LoadAsync(stream, LoadOptions.None, cancellationToken);
    }
}
