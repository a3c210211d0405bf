using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;

/// <summary>
/// One line of a purchase order, built on BaseEntity, with pricing, coding (VAT, account, project,
/// dimensions) and quantity tracking.
/// </summary>
public class PurchaseOrderLine : BaseEntity
{
    [JsonProperty("lineNumber")]
    public int? LineNumber { get; set; }

    /// <summary>
    /// A bool? has three states: true, false, or absent from the JSON.
    /// </summary>
    [JsonProperty("active")]
    public bool? Active { get; set; }

    [JsonProperty("inventoryNumber")]
    public string? InventoryNumber { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("uom")]
    public string? Uom { get; set; }

    [JsonProperty("orderDate")]
    public DateTime? OrderDate { get; set; }

    [JsonProperty("dueDate")]
    public DateTime? DueDate { get; set; }

    [JsonProperty("unitAmount")]
    public decimal? UnitAmount { get; set; }

    [JsonProperty("discountPercentage")]
    public decimal? DiscountPercentage { get; set; }

    /// <summary>
    /// The ordered, to-receive, received, to-invoice and invoiced quantities are separate values
    /// from the JSON. Nothing here derives one from another; for example, QuantityToReceive is not
    /// computed as QuantityOrdered minus QuantityReceived.
    /// </summary>
    [JsonProperty("quantityOrdered")]
    public decimal? QuantityOrdered { get; set; }

    [JsonProperty("quantityToReceive")]
    public decimal? QuantityToReceive { get; set; }

    [JsonProperty("quantityReceived")]
    public decimal? QuantityReceived { get; set; }

    [JsonProperty("quantityToInvoice")]
    public decimal? QuantityToInvoice { get; set; }

    [JsonProperty("quantityInvoiced")]
    public decimal? QuantityInvoiced { get; set; }

    /// <summary>
    /// ERP-side counterpart of QuantityInvoiced. The two are stored independently and not
    /// reconciled here.
    /// </summary>
    [JsonProperty("quantityInvoicedErp")]
    public decimal? QuantityInvoicedErp { get; set; }

    [JsonProperty("vatCode")]
    public VatCodeDTO.VatCode? VatCode { get; set; }

    [JsonProperty("account")]
    public AccountDTO.Account? Account { get; set; }

    [JsonProperty("project")]
    public ProjectDTO.Project? Project { get; set; }

    [JsonProperty("projectTask")]
    public ProjectDTO.ProjectTask? ProjectTask { get; set; }

    /// <summary>
    /// Maps a string key to a list of receipt-line quantities. The dictionary and each list may be
    /// null, since a JSON null for a key leaves that entry null, so readers check both levels.
    /// </summary>
    [JsonProperty("quantityOnInvoicesErp")]
    public Dictionary<string, List<PurchaseReceiptInvoicedData>?>? QuantityOnInvoicesErp { get; set; } = new();

    /// <summary>
    /// Same shape as QuantityOnInvoicesErp. It starts as an empty dictionary, but an explicit JSON
    /// null replaces it with null.
    /// </summary>
    [JsonProperty("quantityOnInvoices")]
    public Dictionary<string, List<PurchaseReceiptInvoicedData>?>? QuantityOnInvoices { get; set; } = new();

    /// <summary>
    /// Has a setter, unlike PurchaseReceiptLine.Dimensions, so the whole list can be replaced.
    /// </summary>
    [JsonProperty("dimensionValues")]
    public List<DimensionDTO.DimensionValue> Dimensions { get; set; } = [];
}

/// <summary>
/// A receipt header with totals and its nested lines. The totals are stored as sent and are not
/// summed from Lines here.
/// </summary>
public class PurchaseReceipt
{
    [JsonProperty("mode")]
    public PurchaseReceiptMode? Mode { get; set; }

    [JsonProperty("receiptNumber")]
    public string? ReceiptNumber { get; set; }

    [JsonProperty("orderNumber")]
    public string? OrderNumber { get; set; }

    [JsonProperty("status")]
    public OrderStatus? Status { get; set; }

    [JsonProperty("date")]
    public DateTime? Date { get; set; }

    [JsonProperty("currency")]
    public string? Currency { get; set; }

    [JsonProperty("totalQuantity")]
    public decimal? TotalQuantity { get; set; }

    /// <summary>
    /// ControlQuantity and ControlTotal sit beside TotalQuantity and TotalAmount; no comparison
    /// between them happens in this class.
    /// </summary>
    [JsonProperty("controlQuantity")]
    public decimal? ControlQuantity { get; set; }

    [JsonProperty("vatExemptTotal")]
    public decimal? VatExemptTotal { get; set; }

    [JsonProperty("vatTaxableTotal")]
    public decimal? VatTaxableTotal { get; set; }

    [JsonProperty("totalAmount")]
    public decimal? TotalAmount { get; set; }

    [JsonProperty("controlTotal")]
    public decimal? ControlTotal { get; set; }

    [JsonProperty("supplier")]
    public SupplierDTO.Supplier? Supplier { get; set; }

    [JsonProperty("lines")]
    public List<PurchaseReceiptLine> Lines { get; set; } = [];
}

/// <summary>
/// A flat receipt-line record that carries order number, receipt number and both line numbers
/// together, so it stands without a parent PurchaseReceipt.
/// </summary>
public class PurchaseReceiptData
{
    [JsonProperty("inventoryNumber")]
    public string? InventoryNumber { get; set; }

    [JsonProperty("orderNumber")]
    public string? OrderNumber { get; set; }

    [JsonProperty("receiptNumber")]
    public string? ReceiptNumber { get; set; }

    [JsonProperty("lineNumber")]
    public int? LineNumber { get; set; }

    /// <summary>
    /// Points to a line on the purchase order, separate from this record's own LineNumber.
    /// </summary>
    [JsonProperty("purchaseOrderLineNumber")]
    public int? PurchaseOrderLineNumber { get; set; }

    [JsonProperty("quantity")]
    public decimal? Quantity { get; set; }

    [JsonProperty("unitAmount")]
    public decimal? UnitAmount { get; set; }

    [JsonProperty("discountPercent")]
    public decimal? DiscountPercent { get; set; }

    [JsonProperty("uom")]
    public string? Uom { get; set; }

    [JsonProperty("receiptType")]
    public PurchaseReceiptType? ReceiptType { get; set; }

    [JsonProperty("mode")]
    public PurchaseReceiptMode? Mode { get; set; }
}

/// <summary>
/// Identifies one receipt line by ReceiptNumber plus ReceiptLineNumber, with the quantity
/// attributed to it. These are the list elements in PurchaseOrderLine's quantity-on-invoices maps.
/// </summary>
public class PurchaseReceiptInvoicedData
{
    [JsonProperty("receiptNumber")]
    public string? ReceiptNumber { get; set; }

    [JsonProperty("receiptLineNumber")]
    public int? ReceiptLineNumber { get; set; }

    [JsonProperty("quantity")]
    public decimal? Quantity { get; set; }

    [JsonProperty("receiptType")]
    public PurchaseReceiptType? ReceiptType { get; set; }

    [JsonProperty("mode")]
    public PurchaseReceiptMode? Mode { get; set; }
}

/// <summary>
/// One entry in PurchaseReceipt.Lines. It refers back to its order line by PurchaseOrderNumber and
/// PurchaseOrderLineNumber. Amount is stored as sent, not computed from quantity, unit amount and
/// discount.
/// </summary>
public class PurchaseReceiptLine
{
    [JsonProperty("lineNumber")]
    public int? LineNumber { get; set; }

    [JsonProperty("purchaseOrderNumber")]
    public string? PurchaseOrderNumber { get; set; }

    [JsonProperty("purchaseOrderLineNumber")]
    public int? PurchaseOrderLineNumber { get; set; }

    [JsonProperty("inventoryNumber")]
    public string? InventoryNumber { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("quantity")]
    public decimal? Quantity { get; set; }

    [JsonProperty("uom")]
    public string? Uom { get; set; }

    [JsonProperty("unitAmount")]
    public decimal? UnitAmount { get; set; }

    [JsonProperty("discountPercent")]
    public decimal? DiscountPercent { get; set; }

    [JsonProperty("amount")]
    public decimal? Amount { get; set; }

    [JsonProperty("quantityOrdered")]
    public decimal? QuantityOrdered { get; set; }

    [JsonProperty("quantityToReceive")]
    public decimal? QuantityToReceive { get; set; }

    [JsonProperty("account")]
    public AccountDTO.Account? Account { get; set; }

    [JsonProperty("vatCode")]
    public VatCodeDTO.VatCode? VatCode { get; set; }

    [JsonProperty("project")]
    public ProjectDTO.Project? Project { get; set; }

    [JsonProperty("projectTask")]
    public ProjectDTO.ProjectTask? ProjectTask { get; set; }

    /// <summary>
    /// No setter: Json.NET fills this existing list in place, and callers can add to it but cannot
    /// replace it.
    /// </summary>
    [JsonProperty("dimensionValues")]
    public List<DimensionDTO.DimensionValue> Dimensions { get; } = [];
}
