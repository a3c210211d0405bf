/*
 * Endpoint id, endpoint scheme id and name for both the organization and the supplier, all as
 * plain strings. Each is nullable and stays null when its key is missing.
 */
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class PeppolData
{
    [JsonProperty("organizationEndpointId")] public string? OrganizationEndpointId { get; set; }
    [JsonProperty("organizationEndpointSchemeId")] public string? OrganizationEndpointSchemeId { get; set; }
    [JsonProperty("organizationName")] public string? OrganizationName { get; set; }
    [JsonProperty("supplierEndpointId")] public string? SupplierEndpointId { get; set; }
    [JsonProperty("supplierEndpointSchemeId")] public string? SupplierEndpointSchemeId { get; set; }
    [JsonProperty("supplierName")] public string? SupplierName { get; set; }
}
