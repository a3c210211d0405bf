/*
 * The JSON shape of an inventory item; the nullable stock and active flags stay null when their
 * key is missing.
 */
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;

public class Inventory : ExternalEntity
{
    [JsonProperty("number")] public string? Number { get; set; }
    [JsonProperty("description")] public string? Description { get; set; }
    [JsonProperty("stockItem")] public bool? StockItem { get; set; }
    [JsonProperty("active")] public bool? Active { get; set; }
    [JsonProperty("baseUnit")] public string? BaseUnit { get; set; }
}
