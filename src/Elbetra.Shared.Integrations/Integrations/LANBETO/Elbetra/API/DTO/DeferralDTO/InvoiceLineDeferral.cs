/*
 * Deferral details for an invoice line: amount, duration, start and end dates, an account, a
 * description and a free-form property bag.
 */
using System;
using System.Collections.Generic;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;

public class InvoiceLineDeferral
{
    [JsonProperty("amount")]
    public decimal? Amount {get; set;}

    [JsonProperty("duration")]
    public int? Duration {get; set;}

    [JsonProperty("startDate")]
    public DateTime? StartDate {get; set;}

    [JsonProperty("endDate")]
    public DateTime? EndDate {get; set;}

    [JsonProperty("account")]
    public Account? Account {get; set;}

    [JsonProperty("description")]
    public string? Description {get; set;}

    /// <summary>
    /// Starts empty, so a payload without the key never leaves it null.
    /// </summary>
    [JsonProperty("properties")]
    public Dictionary<string, object?> Properties {get; set;} = [];
}
