/*
 * Wraps another invoice history source that is chosen at runtime. LoadDefaults reads this
 * adapter's configuration properties, builds the named inner API through dependency injection, and
 * gives it its own configuration. For OAuth sources it also supplies a token, then lets the inner
 * API load its own defaults. The other methods forward to that inner API, so LoadDefaults must
 * complete before any of them is called.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Util.Http;
using Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

namespace Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;

public class InvoiceHistoryApiAdapter : IInvoiceHistoryApi
{
    private readonly ElbetraClient _client;
    private readonly IServiceProvider _serviceProvider;

    public InvoiceHistoryApiAdapter(ElbetraClient client, IServiceProvider serviceProvider)
    {
        _client = client;
        _serviceProvider = serviceProvider;
    }

    public IntegrationConfiguration? IntegrationConfig { [return: NotNull] get; set; }

    /// <summary>
    /// Both fields are set only by LoadDefaults, and the forwarding methods dereference them with
    /// the null-forgiving operator.
    /// </summary>
    private IInvoiceHistoryApi? historyApi;
    private InvoiceHistoryImportProperties? ihProperties;

    public async Task LoadDefaults()
    {
        // Serializing the property bag and deserializing it again gives typed access to keys such
        // as fromDate and historyIntegration.
        string jsonProp = JsonConvert.SerializeObject(IntegrationConfig.Properties);
        ihProperties = JsonConvert.DeserializeObject<InvoiceHistoryImportProperties>(jsonProp)!;

        Integration historyIntegration = Integration.Find(ihProperties.HistoryIntegration);
        historyApi = (IInvoiceHistoryApi)ActivatorUtilities.CreateInstance(_serviceProvider, historyIntegration.GetApiType());

        // The inner API gets a fresh configuration that holds the same organization and only the
        // entries of the nested properties dictionary.
        IntegrationConfiguration historyTempIc = new IntegrationConfiguration { Organization = IntegrationConfig.Organization };
        foreach (var prop in ihProperties.Properties)
        {
            historyTempIc.Properties.Add(prop.Key, prop.Value!);
        }

        historyApi.IntegrationConfig = historyTempIc;

        if (historyApi is IOAuthApi oauthApi)
        {
            string orgExternalId = IntegrationConfig.Organization.ExternalId!;
            // When useExistingConnection is true, the token is fetched under the inner
            // integration's name; otherwise it is fetched under this adapter's own integration.
            oauthApi.Token = ihProperties.UseExistingConnection 
                ? await _client.GetToken(orgExternalId, historyIntegration.Name)
                : await _client.GetToken(orgExternalId, IntegrationConfig.Integration);
        }
        
        await historyApi.LoadDefaults();
    }
    

    public Task<List<Invoice>> GetHistoryInvoices(DateTime? fromDate = null, DateTime? toDate = null, bool? createRegistry = null)
    {
        // The arguments are ignored, and the date range and registry flag always come from the
        // loaded properties.
        return historyApi!.GetHistoryInvoices(ihProperties!.FromDate, ihProperties.ToDate, ihProperties.CreateRegistry);
    }

    public Task<AttachmentMetaData?> GetAttachment(AttachmentMetaData attachmentMetaData)
    {
        return historyApi!.GetAttachment(attachmentMetaData);
    }


    public Task<TokenResponse?> ExchangeToken(string code)
    {
        // Token exchange works only when the inner API supports OAuth; for any other inner API
        // this throws NotImplementedException.
        if(historyApi is IOAuthApi oauth)
            return oauth.ExchangeToken(code);
        
        throw new NotImplementedException();
    }
}

public class InvoiceHistoryImportProperties
{
    [JsonProperty("fromDate")]
    public DateTime? FromDate { get; set; }
    [JsonProperty("toDate")]
    public DateTime? ToDate { get; set; }
    [JsonProperty("createRegistry")]
    public bool? CreateRegistry { get; set; }
    [JsonProperty("useExistingConnection")]
    public bool UseExistingConnection { get; set; }
    [JsonProperty("historyIntegration")]
    public string HistoryIntegration { get; set; }
    
    /// <summary>
    /// This is get-only but initialised, so Json.NET fills this existing dictionary when
    /// deserializing.
    /// </summary>
    [JsonProperty("properties")]
    public Dictionary<string, object?> Properties { get; } = [];
}
