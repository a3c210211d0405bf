/*
 * Invoice is the JSON shape of one invoice. It holds identifiers and payment references, amounts,
 * dates, status, currency, supplier and periods. It also holds the lines plus separate
 * supplier-debt, VAT and rounding lines, along with attachments, notes, tags and a property bag.
 * Two computed flags derive from QuickData and Type. TryGetProperty reads the bag, turning stored
 * JTokens into the requested type.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PeriodDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class Invoice : ExternalEntity, ITagHolder
{
    [JsonProperty("invoiceNumber")] public string? InvoiceNumber {get; set;}
    [JsonProperty("erpInvoiceNumber")] public string? ErpInvoiceNumber {get; set;}
    [JsonProperty("description")] public string? Description {get; set;}
    [JsonProperty("internalInvoiceNumber")] public string? InternalInvoiceNumber {get; set;}
    [JsonProperty("incomingId")] public string? IncomingId {get; set;}
    [JsonProperty("ocr")] public string? Ocr { get; set; }
    [JsonProperty("iban")] public string? Iban { get; set; }
    [JsonProperty("bankgiro")] public string? Bankgiro { get; set; }
    [JsonProperty("plusgiro")] public string? Plusgiro { get; set; }
    [JsonProperty("buyerReference")] public string? BuyerReference { get; set; }
    [JsonProperty("orderReference")] public string? OrderReference { get; set; }
    [JsonProperty("salesOrderReference")] public string? SalesOrderReference { get; set; }
    [JsonProperty("supplierNote")] public string? SupplierNote { get; set; }

    /// <summary>
    /// These amounts are not nullable, so a missing key leaves them at 0 rather than null.
    /// </summary>
    [JsonProperty("incVatAmount")] public decimal IncVatAmount {get; set; }
    [JsonProperty("excVatAmount")] public decimal ExcVatAmount {get; set; }
    [JsonProperty("vatAmount")] public decimal VatAmount {get; set; }
    [JsonProperty("exchangeRate")] public decimal ExchangeRate {get; set; }

    [JsonProperty("originalData")] public OriginalData? OriginalData {get; set; }
    [JsonProperty("invoiceDate")] public DateTime? InvoiceDate {get; set; }
    [JsonProperty("dueDate")] public DateTime? DueDate {get; set; }
    [JsonProperty("bookingDate")] public DateTime? BookingDate {get; set; }
    [JsonProperty("erpBookingDate")] public DateTime? ErpBookingDate {get; set; }
    [JsonProperty("prelBookingDate")] public DateTime? PrelBookingDate {get; set; }
    [JsonProperty("erpPrelBookingDate")] public DateTime? ErpPrelBookingDate {get; set; }
    [JsonProperty("paidDate")] public DateTime? PaidDate {get; set; }
    [JsonProperty("type")] public InvoiceType Type {get; set; }

    [JsonProperty("creationDetails")] public CreationDetails? CreationDetails {get; set; }
    [JsonProperty("status")] public InvoiceStatus? Status {get; set; }
    [JsonProperty("currency")] public Currency? Currency {get; set; }
    [JsonProperty("supplier")] public SupplierDTO.Supplier? Supplier {get; set; }
    [JsonProperty("prelPeriod")] public Period? PrelPeriod {get; set; }
    [JsonProperty("period")] public Period? Period {get; set; }
    /// <summary>
    /// True only when QuickData exists and its IsDomestic is true; a missing QuickData and a null
    /// flag both give false. With neither JsonProperty nor JsonIgnore, default Newtonsoft settings
    /// also write it under its C# name.
    /// </summary>
    public bool IsDomestic => QuickData?.IsDomestic == true;
    /// <summary>
    /// Get-only collections: deserialization adds to these instances, so they are never null.
    /// </summary>
    [JsonProperty("lines")] public List<InvoiceLine> Lines { get; } = [];
    [JsonProperty("attachments")] public List<Attachment> Attachments { get; } = [];
    [JsonProperty("notes")] public List<InvoiceNote> Notes { get; } = [];
    [JsonProperty("supplierDebtLine")] public InvoiceLine? SupplierDebtLine {get; set;}
    [JsonProperty("vatLine")] public InvoiceLine? VatLine {get; set;}
    [JsonProperty("roundingLine")] public InvoiceLine? RoundingLine {get; set;}
    [JsonProperty("quickData")] public QuickData? QuickData {get; init;}
    [JsonProperty("tags")] public List<Tag> Tags { get; } = [];
    [JsonProperty("properties")] public Dictionary<string, object?> Properties { get; } = [];

    /// <summary>
    /// Derived from Type alone; like IsDomestic, it has no setter and cannot be read back from
    /// JSON.
    /// </summary>
    public bool IsCredit => Type == InvoiceType.Credit;
    /// <summary>
    /// Kept out of the JSON, so only code can fill this list.
    /// </summary>
    [JsonIgnore] public List<AttachmentMetaData> AttachmentsMeta { get; } = [];

    /// <summary>
    /// Returns true when the key exists, the stored value is not null and conversion succeeds.
    /// </summary>
    public bool TryGetProperty<T>(string key, [NotNullWhen(true)] out T? value)
    {
        var hasKey = Properties.TryGetValue(key, out var inner);

        try
        {
            // Objects and arrays stored as object come back as JToken and are converted with
            // ToObject, while other values are cast directly. A boxed long read as int therefore
            // throws, and the method returns false.
            value = hasKey && inner != null
                ? inner is JToken jToken
                    ? jToken.ToObject<T>()
                    : (T?)inner
                : default;
        }
        catch(Exception)
        {
            value = default;
            return false;
        }

        // A null stored value, or a token that converts to null, gives false with value left at
        // its default.
        return hasKey && value != null;
    }
}
