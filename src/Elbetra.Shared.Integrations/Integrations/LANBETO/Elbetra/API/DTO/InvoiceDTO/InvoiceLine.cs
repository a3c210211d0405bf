/*
 * InvoiceLine is the JSON shape of one invoice line. It carries the line's type, text, debit or
 * credit amount, line number and status. It also references an account, VAT code, deferral code
 * and deferral, project and task, purchase receipt, inventory item, landed cost code and unit of
 * measure. Quantity, unit amount, original data and dimension values complete it.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class InvoiceLine
{
    [JsonProperty("type")] public LineType? Type { get; set; }
    [JsonProperty("text")] public string? Text { get; set; }
    /// <summary>
    /// A null debit or credit is left out of the written JSON, so a line can send just one side.
    /// </summary>
    [JsonProperty("debit", NullValueHandling = NullValueHandling.Ignore)] public decimal? Debit { get; set; }
    [JsonProperty("credit", NullValueHandling = NullValueHandling.Ignore)] public decimal? Credit { get; set; }
    [JsonProperty("lineNumber")] public int? LineNumber { get; set; }
    /// <summary>
    /// Also omitted when null.
    /// </summary>
    [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)] public string? Status { get; set; }

    [JsonProperty("account")] public Account? Account { get; set; }
    [JsonProperty("vatCode")] public VatCode? VatCode { get; set; }
    [JsonProperty("deferralCode")] public DeferralCode? DeferralCode { get; set; }
    [JsonProperty("deferral")] public InvoiceLineDeferral? Deferral { get; set; }
    [JsonProperty("project")] public Project? Project { get; set; }
    [JsonProperty("projectTask")] public ProjectTask? ProjectTask { get; set; }
    [JsonProperty("purchaseReceiptData")] public PurchaseReceiptData? PurchaseReceiptData { get; set; }
    [JsonProperty("inventory")] public Inventory? Inventory { get; set; }
    [JsonProperty("landedCostCode")] public string? LandedCostCode { get; set; }
    [JsonProperty("uom")] public Uom? Uom { get; set; }

    [JsonProperty("unitAmount")] public decimal? UnitAmount { get; set; }
    [JsonProperty("quantity")] public decimal? Quantity { get; set; }
    /// <summary>
    /// Get-only and created empty, so it is never null; deserialization fills this instance instead
    /// of replacing it.
    /// </summary>
    [JsonProperty("originalData")] public OriginalData OriginalData { get; } = new();

    /// <summary>
    /// A get-only list that deserialization appends to; each entry carries its own DimensionType.
    /// </summary>
    [JsonProperty("dimensionValues")]
    public List<DimensionValue> Dimensions { get; } = [];
}
