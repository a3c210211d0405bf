/*
 * Builds the receipt JSON that reports what happened to an invoice. The static factories copy the
 * invoice's internal number, id and ERP number into a new receipt and stamp it with today's date.
 * Delete receipts carry no error. Error receipts hold an ErrorDetails with a message and, when the
 * error came from an exception, its type and stack trace. VatBudget holds a VAT code, type and
 * amount for the preliminary booking lists.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Elbetra.Shared.Util.Extensions.Date;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;

/// <summary>
/// Error payload inside a receipt; the factories below fill only ErrorMessage, ExceptionType and
/// StackTrace, and leave the other fields null.
/// </summary>
public class ErrorDetails
{
    [JsonProperty("id")] public string? Id { get; set; }
    [JsonProperty("translationKey")] public string? TranslationKey { get; set; }
    [JsonProperty("source")] public string? Source { get; set; }
    [JsonProperty("errorMessage")] public string? ErrorMessage { get; set; }
    [JsonProperty("exceptionType")] public string? ExceptionType { get; set; }
    [JsonProperty("stackTrace")] public string? StackTrace { get; set; }
}

public class InvoiceReceipt
{
    [JsonProperty("internalInvoiceNumber")] public string? InternalInvoiceNumber { get; set; }
    [JsonProperty("invoiceId")] public string? InvoiceId { get; set; }
    [JsonProperty("externalId")] public string? ExternalId { get; set; }
    [JsonProperty("erpInvoiceNumber")] public string? ErpInvoiceNumber { get; set; }
    [JsonProperty("attachmentIds")] public Dictionary<string, string>? AttachmentIds { get; set; }
    [JsonProperty("voucherSeries")] public string? VoucherSeries { get; set; }
    [JsonProperty("voucher")] public string? Voucher { get; set; }
    [JsonProperty("errorDetails")] public ErrorDetails? ErrorDetails { get; set; }
    [JsonProperty("issuedDate")] public DateOnly? IssuedDate { get; set; }
    [JsonProperty("newPrelBookingDate")] public DateTime? NewPrelBookingDate { get; set; }
    [JsonProperty("newBookingDate")] public DateTime? NewBookingDate { get; set; }
    /// <summary>
    /// Not nullable, so a receipt always writes a type; a receipt built without a factory gets the
    /// enum's zero value.
    /// </summary>
    [JsonProperty("type")] public ReceiptType Type { get; set; }
    /// <summary>
    /// Plain bool, so it is false unless it is set or read from JSON.
    /// </summary>
    [JsonProperty("registered")] public bool Registered { get; set; }
    [JsonProperty("newRoundingAmount")] public decimal? NewRoundingAmount { get; set; }
    [JsonProperty("newVatAmount")] public decimal? NewVatAmount { get; set; }
    [JsonProperty("prelBookedVatBudgets")] public List<VatBudget>? PrelBookedVatBudgets { get; set; }
    [JsonProperty("prelBookingType")] public PrelBookingType? PrelBookingType { get; set; }
    [JsonProperty("prelJournalTransactionId")] public string? PrelJournalTransactionId { get; set; }
    [JsonProperty("reversedPrelJournalTransactionId")] public string? ReversedPrelJournalTransactionId { get; set; }
    [JsonProperty("fiscalYear")] public string? FiscalYear { get; set; }

    /// <summary>
    /// Reports a deletion: it carries the invoice identifiers and today's local date, with no
    /// ErrorDetails.
    /// </summary>
    public static InvoiceReceipt DeleteReceipt(Invoice invoice) => new()
    {
        InternalInvoiceNumber = invoice.InternalInvoiceNumber,
        InvoiceId = invoice.Id,
        Type = ReceiptType.Delete,
        IssuedDate = DateTime.Today.ToNullableDateOnly(),
        ErpInvoiceNumber = invoice.ErpInvoiceNumber
    };

    /// <summary>
    /// Shortcut for a plain message with no exception behind it; it passes null for both the
    /// exception type and the stack trace.
    /// </summary>
    public static InvoiceReceipt ErrorReceipt(Invoice invoice, ReceiptType receiptType, string message) => ErrorReceipt(invoice, receiptType, message, null, null);

    /// <summary>
    /// Awaits the formatter's text for the exception and then takes the synchronous path.
    /// e.GetType() in the interpolation gives the full type name, such as
    /// "System.InvalidOperationException". StackTrace is null for an exception that was never
    /// thrown.
    /// </summary>
    public static async Task<InvoiceReceipt> ErrorReceipt(Exception e, Invoice invoice, ReceiptType receiptType, IntegrationErrorFormatter errorFormatter) => 
        ErrorReceipt(invoice, receiptType, await errorFormatter.TryFormat(e), $"{e.GetType()}", e.StackTrace);

    /// <summary>
    /// All error factories end here; the receipt type is the caller's, so the same shape can report
    /// a failure in any kind of receipt.
    /// </summary>
    public static InvoiceReceipt ErrorReceipt(Invoice invoice, ReceiptType receiptType, string message, string? type, string? stacktrace) => new()
    {
        InternalInvoiceNumber = invoice.InternalInvoiceNumber,
        InvoiceId = invoice.Id,
        ErpInvoiceNumber = invoice.ErpInvoiceNumber,
        Type = receiptType,
        IssuedDate = DateTime.Today.ToNullableDateOnly(),
        ErrorDetails = new()
        {
            ErrorMessage = message,
            ExceptionType = type, 
            StackTrace = stacktrace
        }
    };
}

public class VatBudget
{
    [JsonProperty("vatCode")] public string? VatCode { get; set; }
    [JsonProperty("type")] public InvoiceType Type { get; set; }
    [JsonProperty("amount")] public decimal? Amount { get; set; }
}
