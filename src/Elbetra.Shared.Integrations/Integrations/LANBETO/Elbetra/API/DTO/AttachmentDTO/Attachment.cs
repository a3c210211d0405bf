using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;

/// <summary>
/// An attachment as the platform stores it; the url is filled when expanded.
/// </summary>
public class Attachment : BaseEntity
{
    [JsonProperty("url")] public string? Url { get; set; }
}

/// <summary>
/// An attachment as an external system describes it; the subclasses say how its content is reached.
/// </summary>
public class AttachmentMetaData
{
    public string Id { get; set; } = null!;
    public string? Name { get; set; }
    public string? MimeType { get; set; }
}

public class AttachmentUrlMetaData : AttachmentMetaData
{
    public string Url { get; set; } = null!;
}

public class AttachmentStreamMetaData : AttachmentMetaData
{
    public Stream File { get; set; } = null!;
}
