/*
 * Maps, via Json.NET, the JSON object that describes how a document was created. Only the creation
 * type is required; format, integration, receiving address, source and Peppol data are optional.
 */
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class CreationDetails
{
    /// <summary>
    /// Non-nullable, so a missing creationType deserializes to the enum's default value, not to
    /// null.
    /// </summary>
    [JsonProperty("creationType")]
    public CreationType Type { get; set; }

    [JsonProperty("creationFormat")]
    public CreationFormat? Format { get; set; }

    [JsonProperty("integration")]
    public string? Integration { get; set; }

    [JsonProperty("receivingAddress")]
    public string? ReceivingAddress { get; set; }

    [JsonProperty("source")]
    public string? Source { get; set; }

    [JsonProperty("peppolData")]
    public PeppolData? PeppolData { get; set; }
}
