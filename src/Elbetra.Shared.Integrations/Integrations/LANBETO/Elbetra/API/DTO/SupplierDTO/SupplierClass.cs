/*
 * Holds a supplier class: its description and a payment method id, on top of the external entity
 * fields.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class SupplierClass : ExternalEntity
{
    [JsonProperty("paymentMethodId")] public string? PaymentMethodId { get; set; }
    [JsonProperty("description")] public string? Description { get; set; }
}
