// Stand-in for the Flurl.Http.Newtonsoft package (not served here): a Flurl ISerializer that
// reads and writes JSON with Newtonsoft.Json, and the JSON list read that the code calls.
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace Flurl.Http.Newtonsoft;

public class NewtonsoftJsonSerializer(JsonSerializerSettings? settings = null) : ISerializer
{
    public string Serialize(object obj) => JsonConvert.SerializeObject(obj, settings);

    public T Deserialize<T>(string s) => JsonConvert.DeserializeObject<T>(s, settings)!;

    public T Deserialize<T>(Stream stream)
    {
        using var reader = new StreamReader(stream);
        return Deserialize<T>(reader.ReadToEnd());
    }
}

public static class NewtonsoftJsonExtensions
{
    public static async Task<IList<dynamic>> GetJsonListAsync(this IFlurlRequest request, CancellationToken cancellationToken = default)
    {
        var text = await request.GetStringAsync(cancellationToken: cancellationToken);
        return JsonConvert.DeserializeObject<List<dynamic>>(text) ?? [];
    }
}
