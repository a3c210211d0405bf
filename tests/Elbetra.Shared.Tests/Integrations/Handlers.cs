/*
 * In-memory test doubles that the catalogue is expected to resolve for the integration tests: fake
 * APIs backed by one shared ErpData, and thin integration subclasses that plug those fakes into
 * the production base classes. ErpData holds both what the fakes return and what they were asked
 * to do, so a test fills it before a run and inspects it afterwards. Every fetch returns the
 * stored lists as they are and ignores lastSuccessfulRun, date ranges and flags. Only VoidInvoice,
 * DeleteAttachment and the Token setter write back.
 */
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.ERP;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.Other;
using Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;
using Elbetra.Shared.Util.Http.Client.OAuth2.DTO;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Elbetra.Shared.Tests.Integrations;

/// <summary>
/// What the test ERP answers, and what it was handed.
/// </summary>
public class ErpData
{
    /// <summary>
    /// Stays null until the Token setter of EAccountingApi is called during a job or by GetApi.
    /// </summary>
    public Token? Token;
    /// <summary>
    /// Setting this to null makes GetCurrencies throw NotImplementedException, which lets a test
    /// reach the skipped-part path. The empty default returns no currencies.
    /// </summary>
    public List<Currency>? Currencies = [];
    public List<ExchangeRate> Rates = [];
    public List<Account> Accounts = [];
    /// <summary>
    /// Left null unless a test sets it. GetAccounts passes it on unchanged.
    /// </summary>
    public ErpRulesUpdate? AccountRules;
    public List<Supplier> Suppliers = [];
    public List<DimensionType> DimensionTypes = [];
    public List<DimensionValue> DimensionValues = [];
    public List<ErpRulesUpdate> DimensionRules = [];
    public List<Project> Projects = [];
    public List<ProjectTask> Tasks = [];
    public List<Invoice> Invoices = [];
    /// <summary>
    /// Keyed by attachment id. Both GetAttachment methods index it directly, so an id that isn't
    /// present throws KeyNotFoundException. Values may be AttachmentStreamMetaData, which carries
    /// the file stream.
    /// </summary>
    public Dictionary<string, AttachmentMetaData> Attachments = [];
    /// <summary>
    /// Collects the InternalInvoiceNumber of each voided invoice. An entry is null for an invoice
    /// that has no number.
    /// </summary>
    public List<string?> Voided = [];
    public List<string> Deleted = [];
    public List<InvoiceReceipt> Paid = [];
    public List<ProjectManager> Managers = [];
}

public static class Receipts
{
    /// <summary>
    /// Makes one receipt per invoice, tagged with the given voucher text, so a test can tell which
    /// posting path produced it.
    /// </summary>
    public static List<InvoiceReceipt> For(IEnumerable<Invoice> invoices, string prefix) =>
        invoices.Select(i => new InvoiceReceipt { InvoiceId = i.ExternalId, Voucher = prefix }).ToList();
}

/// <summary>
/// Implements both the ERP and OAuth contracts, so the token can be handed to it. All its reads and
/// writes go through the injected ErpData.
/// </summary>
public class EAccountingApi(ErpData data) : IErpApi, IOAuthApi
{
    public IntegrationConfiguration? IntegrationConfig { get; set; }
    /// <summary>
    /// A write-only property: the token lands in ErpData, where tests read it.
    /// </summary>
    public Token? Token { set => data.Token = value; }
    public Task LoadDefaults() => Task.CompletedTask;
    /// <summary>
    /// No test path here exchanges an authorization code, so this throws.
    /// </summary>
    public Task<TokenResponse> ExchangeToken(string code) => throw new NotImplementedException();

    public Task<(List<Currency> currencies, List<ExchangeRate> exchangeRates)> GetCurrencies(DateTimeOffset? lastSuccessfulRun = null) =>
        data.Currencies is null ? throw new NotImplementedException() : Task.FromResult((data.Currencies, data.Rates));
    public Task<(List<Account> accounts, ErpRulesUpdate rules)> GetAccounts(DateTimeOffset? lastSuccessfulRun = null) => Task.FromResult((data.Accounts, data.AccountRules!));
    /// <summary>
    /// Supplier and project fetches always return a null rules update.
    /// </summary>
    public Task<(List<Supplier> suppliers, ErpRulesUpdate rules)> GetSuppliers(DateTimeOffset? lastSuccessfulRun = null) => Task.FromResult((data.Suppliers, (ErpRulesUpdate)null!));
    public Task<(List<DimensionType> dimensions, List<DimensionValue> dimensionValues, List<ErpRulesUpdate> rules)> GetDimensions(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((data.DimensionTypes, data.DimensionValues, data.DimensionRules));
    public Task<(List<Project> projects, List<ProjectTask> projectTasks, ErpRulesUpdate rules)> GetProjects(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((data.Projects, data.Tasks, (ErpRulesUpdate)null!));
    public Task<List<Invoice>> GetInvoices(DateTimeOffset? lastSuccessfulRun = null) => Task.FromResult(data.Invoices);
    /// <summary>
    /// May hand out an AttachmentStreamMetaData typed as its base class.
    /// </summary>
    public Task<AttachmentMetaData> GetAttachment(string attachmentId) => Task.FromResult(data.Attachments[attachmentId]);
    public Task<InvoiceReceipt?> VoidInvoice(Invoice invoice)
    {
        data.Voided.Add(invoice.InternalInvoiceNumber);
        return Task.FromResult<InvoiceReceipt?>(null);
    }
    public Task DeleteAttachment(string attachmentId)
    {
        data.Deleted.Add(attachmentId);
        return Task.CompletedTask;
    }
    public Task<List<InvoiceReceipt>> PostPrelToDefInvoices(List<Invoice> invoices) => Task.FromResult(Receipts.For(invoices, "prel-to-def"));
    public Task<List<InvoiceReceipt>> PostDefinitiveInvoices(List<Invoice> invoices) => Task.FromResult(Receipts.For(invoices, "def"));
    public Task<List<InvoiceReceipt>> CheckPaidStatus(DateTimeOffset? lastSuccessfulRun = null) => Task.FromResult(data.Paid);
}

/// <summary>
/// Resolves the platform client per job from the job context and the service provider, instead of
/// taking one in the constructor.
/// </summary>
public class EAccountingIntegration(ILogger<ErpIntegration<EAccountingApi>> logger, EAccountingApi api, IServiceProvider provider)
    : ErpIntegration<EAccountingApi>(logger, api)
{
    protected override ElbetraClient GetClient(IJobExecutionContext context) => context.GetElbetraClient(provider);
}

public class SeveraApi : IApi
{
    public IntegrationConfiguration? IntegrationConfig { get; set; }
    public Task LoadDefaults() => Task.CompletedTask;
}

/// <summary>
/// Takes the platform client directly from DI and serves ErpData.Managers as the project data.
/// </summary>
public class SeveraIntegration(ILogger<ProjectDataIntegration<SeveraApi>> logger, SeveraApi api, ElbetraClient client, ErpData data)
    : ProjectDataIntegration<SeveraApi>(logger, api, client)
{
    protected override Task<List<ProjectManager>> GetProjectData(DateTimeOffset? lastSuccessfulRun) => Task.FromResult(data.Managers);
}

/// <summary>
/// Returns every ErpData invoice whatever range or flag is passed. The history test relies on this
/// to see an invoice added between runs.
/// </summary>
public class MediusApaApi(ErpData data) : IInvoiceHistoryApi
{
    public IntegrationConfiguration? IntegrationConfig { get; set; }
    public Task LoadDefaults() => Task.CompletedTask;
    public Task<List<Invoice>> GetHistoryInvoices(DateTime? fromDate, DateTime? toDate, bool? createRegistry) => Task.FromResult(data.Invoices);
    public Task<AttachmentMetaData> GetAttachment(AttachmentMetaData attachmentMetaData) => Task.FromResult(data.Attachments[attachmentMetaData.Id]);
}
