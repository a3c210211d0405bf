/*
 * Keeps interpreted data and interpreted XML as untyped objects, so any JSON shape under those
 * keys is held as it arrives.
 */
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class OriginalData : BaseEntity
{
    [JsonProperty("interpretedData")]
    public object? InterpretedData {get; set; }

    [JsonProperty("interpretedXml")]
    public object? InterpretedXml {get; set; }

}
