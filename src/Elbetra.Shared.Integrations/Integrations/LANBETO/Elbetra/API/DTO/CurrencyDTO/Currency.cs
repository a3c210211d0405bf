/*
 * Currency and ExchangeRate are the JSON shapes for a currency, its decimal precision and its
 * rates to other currencies, mapped through Newtonsoft attributes.
 */
using System;
using System.Collections.Generic;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Converters;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;

public class Currency : ExternalEntity
{
    [JsonProperty("code")] public string? Code {get; set; }
    [JsonProperty("description")] public string? Description { get; set; }
    [JsonProperty("decimalPrecision")] public int DecimalPrecision { get; set; }
    /// <summary>
    /// A null collection is left out of the written JSON rather than sent as null.
    /// </summary>
    [JsonProperty("exchangeRates", NullValueHandling = NullValueHandling.Ignore)] public IEnumerable<ExchangeRate>? ExchangeRates {get; set;}

    /// <summary>
    /// A null wrapper is also left out when writing; the named converter handles the wrapper
    /// otherwise.
    /// </summary>
    [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(NullableWrapperConverter<bool>))]
    public NullableWrapper<bool>? Active { get; set; }
}

public class ExchangeRate
{
    [JsonProperty("toCurrency")] public string? ToCurrency { get; set; }
    /// <summary>
    /// Neither read from nor written to JSON, and settable only in an object initializer, so only
    /// code that builds the rate can fill it.
    /// </summary>
    [JsonIgnore] public string? FromCurrency { get; init; }
    [JsonProperty("rate")] public decimal Rate {get; set;}
    [JsonProperty("date")] public DateTime? Date {get; set;}
}
