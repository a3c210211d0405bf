/*
 * Maps payment terms from JSON. Type is non-nullable, so absent input yields the enum's default
 * value.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PaymentTermsDTO;

public class PaymentTerms
{
    [JsonProperty("externalId")]
    public string? ExternalId { get; set; }

    [JsonProperty("value")]
    public string? Value { get; set; }

    [JsonProperty("type")]
    public PaymentTermsType Type { get; set; }
}
