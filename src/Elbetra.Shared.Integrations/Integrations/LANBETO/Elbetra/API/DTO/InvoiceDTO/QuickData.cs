/*
 * Maps upper-case snake keys to an attachment count, a domestic flag, approver names and
 * approvers. It also maps string sets named for accounts, deferral codes, projects, project tasks,
 * VAT codes, purchase orders and receipts, plus dimension arrays by key.
 */
using System.Collections.Generic;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ApproverDTO;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class QuickData
{
    [JsonProperty("NUM_ATTACHMENTS")] public int? NumAttachments { get; set; }
    /// <summary>
    /// Invoice.IsDomestic treats null here the same as false.
    /// </summary>
    [JsonProperty("IS_DOMESTIC")] public bool? IsDomestic { get; set; }
    [JsonProperty("HEADER_APPROVER_DISPLAY_NAME")] public string? HeaderApproverDisplayName { get; set; }
    /// <summary>
    /// Sets drop duplicate entries on load; none of these collections are created by default, so a
    /// missing key leaves null.
    /// </summary>
    [JsonProperty("LINE_ACCOUNTS")] public HashSet<string>? LineAccounts { get; set; }
    [JsonProperty("LINE_DEFERRAL_CODES")] public HashSet<string>? LineDeferralCodes { get; set; }
    [JsonProperty("LINE_PROJECTS")] public HashSet<string>? LineProjects { get; set; }
    [JsonProperty("LINE_PROJECT_TASKS")] public HashSet<string>? LineProjectTasks { get; set; }
    [JsonProperty("LINE_VAT_CODES")] public HashSet<string>? LineVatCodes { get; set; }
    [JsonProperty("LINE_APPROVERS_DISPLAY_NAME")] public HashSet<string>? LineApproversDisplayName { get; set; }
    /// <summary>
    /// What counts as a duplicate here depends on Approver's equality.
    /// </summary>
    [JsonProperty("LINE_APPROVERS")] public HashSet<Approver>? LineApprovers { get; set; }
    [JsonProperty("LINE_DIMENSIONS")] public Dictionary<string, string[]>? LineDimensions { get; set; }
    [JsonProperty("PURCHASE_ORDERS")] public HashSet<string>? PurchaseOrders { get; set; }
    [JsonProperty("PURCHASE_RECEIPTS")] public HashSet<string>? PurchaseReceipt { get; set; }
}
