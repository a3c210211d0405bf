/*
 * Describes what an ERP integration offers: reading master data and invoice statuses, optionally
 * writing suppliers, accounts, projects and dimension values, and posting invoices in preliminary,
 * preliminary-to-definitive and definitive steps. Members without a body must be implemented.
 * Members with default bodies either throw NotSupportedException, for capabilities an ERP may
 * lack, or return an empty or null result, so callers get no receipts instead of an error when an
 * implementation does not override them. Each read takes an optional last successful run time,
 * which defaults to null.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PaymentTermsDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PeriodDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;

namespace Elbetra.Shared.Integrations.Integrations.API;

public interface IErpApi : IApi
{
    /// <summary>
    /// Required reads return their entities together with related data in a tuple; currencies come
    /// with their exchange rates.
    /// </summary>
    public Task<(List<Currency> currencies, List<ExchangeRate> exchangeRates)> GetCurrencies(DateTimeOffset? lastSuccessfulRun = null);

    public Task<(List<Account> accounts, ErpRulesUpdate rules)> GetAccounts(DateTimeOffset? lastSuccessfulRun = null);

    public Task<(List<Supplier> suppliers, ErpRulesUpdate rules)> GetSuppliers(DateTimeOffset? lastSuccessfulRun = null);

    /// <summary>
    /// Dimensions return types, values and a list of rules updates, whereas accounts, suppliers and
    /// projects each return a single ErpRulesUpdate.
    /// </summary>
    public Task<(List<DimensionType> dimensions, List<DimensionValue> dimensionValues, List<ErpRulesUpdate> rules)> GetDimensions(DateTimeOffset? lastSuccessfulRun = null);

    public Task<(List<Project> projects, List<ProjectTask> projectTasks, ErpRulesUpdate rules)> GetProjects(DateTimeOffset? lastSuccessfulRun = null);

    /// <summary>
    /// These bodies are default interface members: they are reached only through an IErpApi
    /// reference, and an implementing class replaces them by declaring its own method.
    /// </summary>
    public Task<List<Period>> GetPeriods(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<List<DeferralCode>> GetDeferralCodes(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<List<VatCode>> GetVatCodes(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<List<PaymentTerms>> GetPaymentTerms(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<List<Inventory>> GetInventory(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<List<Uom>> GetUoms(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    /// <summary>
    /// The Put and Post writes throw NotSupportedException unless overridden; dimension writes take
    /// the owning dimension type id separately from the value.
    /// </summary>
    public Task<Supplier> PutSupplier(Supplier supplier)
        => throw new NotSupportedException();

    public Task<Account> PutAccount(Account account)
        => throw new NotSupportedException();

    public Task<Project> PutProject(Project project)
        => throw new NotSupportedException();

    public Task<DimensionValue> PutDimension(string dimensionTypeId, DimensionValue dimensionValue)
        => throw new NotSupportedException();

    public Task<Supplier> PostSupplier(Supplier supplier)
        => throw new NotSupportedException();

    public Task<Account> PostAccount(Account account)
        => throw new NotSupportedException();

    public Task<Project> PostProject(Project project)
        => throw new NotSupportedException();

    public Task<DimensionValue> PostDimension(string dimensionTypeId, DimensionValue dimensionValue)
        => throw new NotSupportedException();

    /// <summary>
    /// Reading invoices back from the ERP is also unsupported by default.
    /// </summary>
    public Task<List<Invoice>> GetInvoices(DateTimeOffset? lastSuccessfulRun = null)
        => throw new NotSupportedException();

    public Task<AttachmentMetaData> GetAttachment(string attachmentId)
        => throw new NotSupportedException();

    /// <summary>
    /// The posting steps default to an empty receipt list, so an implementation without a
    /// preliminary stage needs only PostDefinitiveInvoices, which has no default.
    /// </summary>
    public Task<List<InvoiceReceipt>> PostPreliminaryInvoices(List<Invoice> invoices)
        => Task.FromResult(new List<InvoiceReceipt>());

    public Task<List<InvoiceReceipt>> PostPrelToDefInvoices(List<Invoice> invoices)
        => Task.FromResult(new List<InvoiceReceipt>());

    public Task<List<InvoiceReceipt>> PostDefinitiveInvoices(List<Invoice> invoices);

    /// <summary>
    /// Voiding defaults to a completed task with a null receipt.
    /// </summary>
    public Task<InvoiceReceipt?> VoidInvoice(Invoice invoice)
        => Task.FromResult((InvoiceReceipt?) null);

    /// <summary>
    /// The default completes without doing anything.
    /// </summary>
    public Task DeleteAttachment(string attachmentId)
        => Task.CompletedTask;

    /// <summary>
    /// Preliminary and definitive status checks default to no receipts.
    /// </summary>
    public Task<List<InvoiceReceipt>> CheckPreliminaryStatus(List<Invoice> invoices)
        => Task.FromResult(new List<InvoiceReceipt>());

    public Task<List<InvoiceReceipt>> CheckDefinitiveStatus(List<Invoice> invoices)
        => Task.FromResult(new List<InvoiceReceipt>());

    /// <summary>
    /// Required, and driven by the last run time rather than by an invoice list.
    /// </summary>
    public Task<List<InvoiceReceipt>> CheckPaidStatus(DateTimeOffset? lastSuccessfulRun = null);
}
