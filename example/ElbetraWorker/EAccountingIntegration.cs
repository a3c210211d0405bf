using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.ERP;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Elbetra.Shared.Util.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ElbetraWorker;

/// <summary>
/// The ERP handler the catalogue's EAccounting entry names; found at run time by its simple name.
/// </summary>
public class EAccountingIntegration(ILogger<ErpIntegration<EAccountingApi>> logger, EAccountingApi api, IServiceProvider provider)
    : ErpIntegration<EAccountingApi>(logger, api)
{
    /// <summary>
    /// The client is picked per job run: one passed in the job data wins, otherwise the one
    /// registered in the service provider is used.
    /// </summary>
    protected override ElbetraClient GetClient(IJobExecutionContext context) => context.GetElbetraClient(provider);
}

/// <summary>
/// The ERP's data, read from the local JSON file ERP_DATA_FILE that stands in for the ERP.
/// </summary>
public class ErpFile
{
    /// <summary>
    /// These initializers mean an ErpFile made with new(), which is what the API holds before
    /// LoadDefaults runs, serves empty lists rather than null.
    /// </summary>
    public List<Currency> Currencies { get; set; } = [];
    public List<Account> Accounts { get; set; } = [];
    public List<Supplier> Suppliers { get; set; } = [];
    public List<DimensionType> DimensionTypes { get; set; } = [];
    public List<DimensionValue> DimensionValues { get; set; } = [];
    public List<Project> Projects { get; set; } = [];
    public List<ProjectTask> ProjectTasks { get; set; } = [];
    public List<InvoiceReceipt> PaidInvoices { get; set; } = [];
    /// <summary>
    /// PostDefinitiveInvoices hands out this value and increments it in invoice order. With 100 and
    /// three invoices the vouchers are 100, 101 and 102, and 103 is left. The increment stays in
    /// memory, and the next LoadDefaults resets it from the file.
    /// </summary>
    public int NextVoucher { get; set; }
}

/// <summary>
/// Every Get method ignores lastSuccessfulRun and returns the file's full lists on each call. These
/// are the ErpFile's own list instances, not copies.
/// </summary>
public class EAccountingApi(IConfiguration config) : IErpApi
{
    private ErpFile erp = new();

    public IntegrationConfiguration? IntegrationConfig { get; set; }

    /// <summary>
    /// The setting must be present, because Path.Combine throws ArgumentNullException on null. A
    /// relative path is taken from the application's base directory, and a rooted path replaces it.
    /// </summary>
    public async Task LoadDefaults() =>
        erp = JsonUtil.Deserialize<ErpFile>(await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, config["ERP_DATA_FILE"]!)));

    /// <summary>
    /// The exchange-rate list is always empty.
    /// </summary>
    public Task<(List<Currency> currencies, List<ExchangeRate> exchangeRates)> GetCurrencies(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((erp.Currencies, new List<ExchangeRate>()));

    public Task<(List<Account> accounts, ErpRulesUpdate rules)> GetAccounts(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((erp.Accounts, new ErpRulesUpdate { OnlyRules = true }));

    public Task<(List<Supplier> suppliers, ErpRulesUpdate rules)> GetSuppliers(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((erp.Suppliers, new ErpRulesUpdate { OnlyRules = true }));

    /// <summary>
    /// This gives one rules update per dimension type, carrying that type's ExternalId. No
    /// dimension types means no updates.
    /// </summary>
    public Task<(List<DimensionType> dimensions, List<DimensionValue> dimensionValues, List<ErpRulesUpdate> rules)> GetDimensions(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((erp.DimensionTypes, erp.DimensionValues, erp.DimensionTypes.Select(t => new ErpRulesUpdate { RegisterExternalId = t.ExternalId }).ToList()));

    public Task<(List<Project> projects, List<ProjectTask> projectTasks, ErpRulesUpdate rules)> GetProjects(DateTimeOffset? lastSuccessfulRun = null) =>
        Task.FromResult((erp.Projects, erp.ProjectTasks, new ErpRulesUpdate { OnlyRules = true }));

    /// <summary>
    /// Books each invoice under the next voucher number of the file.
    /// </summary>
    public Task<List<InvoiceReceipt>> PostDefinitiveInvoices(List<Invoice> invoices) =>
        Task.FromResult(invoices.Select(i => new InvoiceReceipt
        {
            InvoiceId = i.Id,
            InternalInvoiceNumber = i.InternalInvoiceNumber,
            Voucher = $"{erp.NextVoucher++}",
            Type = ReceiptType.DefReg,
            Registered = true,
        }).ToList());

    /// <summary>
    /// The same paid list is returned on every call, whatever has been posted since.
    /// </summary>
    public Task<List<InvoiceReceipt>> CheckPaidStatus(DateTimeOffset? lastSuccessfulRun = null) => Task.FromResult(erp.PaidInvoices);
}

/// <summary>
/// After the ERP job has run, prints each part's feedback as the platform saved it, then ends the host.
/// </summary>
public class FeedbackPrinter(ElbetraClient client, IHostApplicationLifetime lifetime) : IJobListener
{
    public string Name => nameof(FeedbackPrinter);
    public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;

    /// <summary>
    /// This also runs when the job failed, because jobException is not looked at.
    /// </summary>
    public async Task JobWasExecuted(IJobExecutionContext context, JobExecutionException? jobException, CancellationToken cancellationToken = default)
    {
        // ScheduleIntegrationJob always stores the configuration, so the null-forgiving operator
        // holds for jobs scheduled that way.
        var ran = context.GetIntegrationConfig()!;
        // The configuration is read back from the platform so the output shows the feedback the
        // job saved there, not the copy the job was started with.
        var saved = await client.GetIntegrationConfigByOrganization(ran.Organization.OrganizationNumber, $"integration:{context.JobDetail.Key.Group}");
        // Single throws when the query returns no configuration or more than one. StopApplication
        // is then never reached.
        foreach (var (part, feedback) in saved.Single().PartFeedbacks)
            Console.WriteLine($"{part,-22} {feedback?.Status,-8} {feedback?.Message}");
        // This stops the host after the first matching job. Because WaitForJobsToComplete is set,
        // shutdown still waits for jobs that are running.
        lifetime.StopApplication();
    }
}
