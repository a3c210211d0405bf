/*
 * Describes a purchase order as JSON: header data, amounts, quantity counters and order lines,
 * plus the supplier, currency and payment terms as nested objects. It also declares the wire names
 * for order status, receipt mode and receipt type.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PaymentTermsDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;

public class PurchaseOrder : ExternalEntity
{
    [JsonProperty("orderNumber")] public string? OrderNumber { get; set; }
    [JsonProperty("supplierRef")] public string? SupplierRef { get; set; }
    [JsonProperty("description")] public string? Description { get; set; } 
    [JsonProperty("note")] public string? Note { get; set; } 
    [JsonProperty("paymentTerms")] public PaymentTerms? PaymentTerms { get; set; } 
    [JsonProperty("supplier")] public Supplier? Supplier { get; set; } 
    [JsonProperty("currency")] public Currency? Currency { get; set; }
    [JsonProperty("orderDate")] public DateTime? OrderDate { get; set; }
    [JsonProperty("dueDate")] public DateTime? DueDate { get; set; }
    /// <summary>
    /// Nullable, so an order whose JSON has no status reads as null rather than as the first enum
    /// member, Closed.
    /// </summary>
    [JsonProperty("status")] public OrderStatus? Status { get; set; }
    [JsonProperty("exchangeRate")] public decimal? ExchangeRate { get; set; }
    [JsonProperty("incVatAmount")] public decimal? IncVatAmount { get; set; }
    [JsonProperty("excVatAmount")] public decimal? ExcVatAmount { get; set; }
    [JsonProperty("vatAmount")] public decimal? VatAmount { get; set; }
    [JsonProperty("quantityOrdered")] public decimal? QuantityOrdered { get; set; }
    [JsonProperty("quantityToReceive")] public decimal? QuantityToReceive { get; set; }
    [JsonProperty("quantityReceived")] public decimal? QuantityReceived { get; set; }
    [JsonProperty("quantityOnReceipts")] public decimal? QuantityOnReceipts { get; set; }
    [JsonProperty("quantityToInvoice")] public decimal? QuantityToInvoice { get; set; }
    [JsonProperty("quantityInvoiced")] public decimal? QuantityInvoiced { get; set; }
    [JsonProperty("quantityInvoicedErp")] public decimal? QuantityInvoicedErp { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new order, or a payload without "lines", gives no lines
    /// instead of null.
    /// </summary>
    [JsonProperty("lines")] public List<PurchaseOrderLine> Lines { get; set; } = [];
}

/// <summary>
/// The EnumMember strings are used only when a string enum converter such as Json.NET's
/// StringEnumConverter applies; by default Json.NET writes enums as their numbers (Closed 0, Open
/// 1).
/// </summary>
public enum OrderStatus
{
    [EnumMember(Value = "CLOSED")] Closed,
    [EnumMember(Value = "OPEN")] Open
}

/// <summary>
/// Wire names for a receipt's mode; as with OrderStatus, a string enum converter must be in use for
/// these names to appear in the JSON.
/// </summary>
public enum PurchaseReceiptMode
{
    [EnumMember(Value = "STANDARD")] Standard,
    [EnumMember(Value = "RETURN")] Return,
    [EnumMember(Value = "TRANSFER")] Transfer
}

/// <summary>
/// Wire names for what a purchase receipt refers to: a receipt or an order.
/// </summary>
public enum PurchaseReceiptType
{
    [EnumMember(Value = "RECEIPT")] Receipt,
    [EnumMember(Value = "ORDER")] Order
}
