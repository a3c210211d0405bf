/*
 * Turns one integration configuration into a set of named async job steps that move data between
 * an ERP system and the platform. Import steps read records from the ERP through Api and write
 * them to the platform through Client. Some of those records are filtered by validation or tied to
 * accounting rules. Invoice import also copies attachments, voids the source invoice and then
 * removes the copied attachments from the source. Export and status steps page through platform
 * invoices in a given status, hand each page to the ERP and post the resulting receipts back.
 * Optional steps are registered only when the organization has the matching feature enabled.
 */
using Microsoft.Extensions.Logging;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PageDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PeriodDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http;

namespace Elbetra.Shared.Integrations.Integrations.ERP;

/// <summary>
/// Generic over the ERP client type. T must implement IErpApi, and purchase-order import also needs
/// it to implement IPoErpApi when that part runs.
/// </summary>
public abstract class ErpIntegration<T>(ILogger<ErpIntegration<T>> logger, T api) : IntegrationJob<T>(logger, api)
    where T : class, IErpApi {
    /// <summary>
    /// Only registers delegates, so nothing is fetched or sent here and an already completed task
    /// is returned. Each delegate receives a nullable timestamp. The import steps pass it on as
    /// lastSuccessfulRun, and the export and status steps discard it. Dictionary.Add throws on a
    /// duplicate key, so each part key must be added only once.
    /// </summary>
    protected override Task AddJobParts(
        IntegrationConfiguration ic,
        Dictionary<string, Func<DateTimeOffset?, Task>> parts
    ) {
        // Checked before any part is added, so a missing organization number fails the whole
        // registration. The value is then captured by every delegate below.
        ArgumentNullException.ThrowIfNull(ic.Organization.OrganizationNumber);
        var orgNumber = ic.Organization.OrganizationNumber;

        // Always import dimensions/vat/deferral/currencies/accounts/suppliers
        parts.Add(IntegrationPart.ImportDimensions.Key, async lsr => {
            // RetrieveDimensions has already filled each rules update's Values with the external
            // ids of the matching dimension values.
            var (dimTypes, dimValues, rulesUpdates) = await RetrieveDimensions(lsr);
            Logger.LogInformation("Found {DimTypeCount} dimension types", dimTypes.Count);
            // Types are sent before any of their values.
            await SendDimensionTypes(orgNumber, dimTypes);
            // Values are grouped by their type's external id. With values typed A, A and B, the
            // loop makes two calls: one with two values for A and one with a single value for B.
            var distinctTypes = dimValues.Select(d => d.Type.ExternalId).Distinct();

            foreach (var type in distinctTypes) {
                // A type with a null external id stops the whole step here. Any types already sent
                // stay sent, and no rules are sent.
                ArgumentNullException.ThrowIfNull(type, "Dimension Values must have a type");
                var dimensions = dimValues.FindAll(dimension => dimension.Type != null && dimension.Type.ExternalId.Equals(type));
                Logger.LogInformation(
                    "Found {DimsCount} dimensions for type {Type}",
                    dimensions.Count,
                    type
                );
                await SendDimensionValues(orgNumber, type, dimensions);
            }

            // One call per rules update, each carrying the register id and the value ids collected
            // in RetrieveDimensions.
            foreach (var rulesUpdate in rulesUpdates) {
                Logger.LogInformation(
                    "Found {RuleCount} accounting rules for DimensionType {DimType}",
                    rulesUpdate.Rules.Count,
                    rulesUpdate.RegisterExternalId
                );
                await SendAccountingRules(orgNumber, rulesUpdate);
            }
        });

        parts.Add(IntegrationPart.ImportVatCodes.Key, async lsr => {
            var vatCodes = await RetrieveVatCodes(lsr);
            Logger.LogInformation("Found {VatCodeCount} vat codes", vatCodes.Count);
            await SendVatCodes(orgNumber, vatCodes);
        });

        parts.Add(IntegrationPart.ImportDeferralCodes.Key, async lsr => {
            var deferralCodes = await RetrieveDeferralCodes(lsr);
            Logger.LogInformation("Found {DeferralCodeCount} deferral codes", deferralCodes.Count);
            await SendDeferralCodes(orgNumber, deferralCodes);
        });

        parts.Add(IntegrationPart.ImportCurrencies.Key, async lsr => {
            var (currencies, exchangeRates) = await RetrieveCurrencies(lsr);
            Logger.LogInformation("Found {CurrencyCount} currencies", currencies.Count);
            // Each currency keeps only rates quoted from its own code and dated on or after one
            // month before the local clock. On a run on the 15th, a rate from the 20th of the
            // previous month is kept and one from the 10th is dropped. A missing date becomes the
            // minimum value, so that rate is dropped. With no rates at all, currencies keep
            // whatever rates they arrived with.
            if (exchangeRates.IsNotEmpty()) {
                foreach (var currency in currencies) {
                    currency.ExchangeRates = exchangeRates.FindAll(x =>
                        string.Equals(currency.Code, x.FromCurrency) && x.Date.GetValueOrDefault() >= DateTime.Now.AddMonths(-1));
                }
            }

            await SendCurrencies(orgNumber, currencies);
        });

        parts.Add(IntegrationPart.ImportAccounts.Key, async lsr => {
            var (accounts, rules) = await RetrieveAccounts(lsr);
            Logger.LogInformation("Found {AccountCount} accounts", accounts.Count);
            await SendAccounts(orgNumber, accounts);

            // Rules are optional. When present, RetrieveAccounts has set their Values from every
            // account the ERP returned, including any that validation filtered out of the list
            // just sent.
            if (rules != null) {
                Logger.LogInformation("Found {RuleCount} accounting rules", rules.Rules.Count);
                await SendAccountingRules(orgNumber, rules);
            }
        });

        parts.Add(IntegrationPart.ImportSuppliers.Key, async lsr => {
            var (suppliers, rules) = await RetrieveSuppliers(lsr);
            Logger.LogInformation("Found {SupplierCount} suppliers", suppliers.Count);
            await SendSuppliers(orgNumber, suppliers);

            // Rule values here come from the unfiltered supplier list, as with accounts.
            if (rules != null) {
                Logger.LogInformation("Found {RuleCount} accounting rules", rules.Rules.Count);
                await SendAccountingRules(orgNumber, rules);
            }
        });

        // Registered only when the organization has the Project feature. Periods, inventory,
        // purchase orders, invoices and units of measure below are gated the same way.
        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.Project)) {
            parts.Add(IntegrationPart.ImportProjects.Key, async lsr => {
                // Projects and tasks are sent without the validation filter used for accounts,
                // suppliers and inventory.
                var (projects, projectTasks, rule) = await RetrieveProjects(lsr);
                Logger.LogInformation("Found {ProjectCount} projects", projects.Count);
                await SendProjects(orgNumber, projects);

                // Tasks are fetched either way but sent only with the task feature. They are
                // grouped by project external id and sent in one call per project, after all
                // projects have been sent.
                if (ic.Organization.IsFeatureEnabled(IntegrationFeature.ProjectTask)) {
                    foreach (var project in projectTasks.Select(t => t.Project.ExternalId).Distinct()) {
                        ArgumentNullException.ThrowIfNull(project, "Project Task must have a Project");
                        var tasks = projectTasks.FindAll(task => task.Project.ExternalId.Equals(project));
                        Logger.LogInformation("Found {TaskCount} tasks for project {Project}", tasks.Count, project);
                        await SendProjectTasks(orgNumber, project, tasks);
                    }
                }

                if (rule != null) {
                    Logger.LogInformation("Found {RuleCount} accounting rules", rule.Rules.Count);
                    await SendAccountingRules(orgNumber, rule);
                }
            });
        }

        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.Period)) {
            parts.Add(IntegrationPart.ImportPeriods.Key, async lsr => {
                var periods = await RetrievePeriods(lsr);
                Logger.LogInformation("Found {PeriodCount} periods", periods.Count);
                await SendPeriods(orgNumber, periods);
            });
        }

        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.Inventory)) {
            parts.Add(IntegrationPart.ImportInventory.Key, async lsr => {
                var inventory = await RetrieveInventory(lsr);
                Logger.LogInformation("Found {InventoryCount} inventories", inventory.Count);
                await SendInventory(orgNumber, inventory);
            });
        }

        // With this feature on and an API that does not implement IPoErpApi, the part is still
        // registered. RetrievePurchaseOrders then throws NotSupportedException when the part runs.
        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.PurchaseOrder)) {
            parts.Add(IntegrationPart.ImportPurchaseOrders.Key, async lsr => {
                var purchaseOrders = await RetrievePurchaseOrders(lsr);
                Logger.LogInformation("Found {OrderCount} purchase orders", purchaseOrders.Count);
                await SendPurchaseOrders(orgNumber, purchaseOrders);
            });
        }

        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.ImportInvoice)) {
            parts.Add(IntegrationPart.ImportInvoices.Key, async lsr => {
                var invoices = await RetrieveInvoices(lsr);

                // Invoices are handled one at a time, with the save, the attachment copies, the
                // audit entry, the void and the source cleanup finishing before the next invoice
                // starts. SendInvoice is told not to extract attachments, so the returned invoice
                // and its InternalInvoiceNumber become the target for the uploads below.
                foreach (var invoice in invoices) {
                    var savedInvoice = await SendInvoice(orgNumber, invoice);

                    // Ids of attachments that were not uploaded, so the delete loop after voiding
                    // leaves them in the source.
                    var notSent = new HashSet<string>();
                    foreach (var attr in invoice.AttachmentsMeta) {
                        var metaData = await RetrieveAttachment(attr.Id);
                        // If the metadata is neither a URL nor a stream type, data stays
                        // Stream.Null and name stays empty. Stream.Null is not null, so such an
                        // attachment goes on to the upload as an empty stream.
                        var data = Stream.Null;
                        var name = string.Empty;
                        switch (metaData) {
                            case AttachmentUrlMetaData meta: {
                                (data, name) = await HttpUtil.GetFile(meta.Url);
                                break;
                            }
                            case AttachmentStreamMetaData meta: {
                                data = meta.File;
                                name = meta.Name;
                                break;
                            }
                        }

                        // Null here means the download or the stream metadata gave no stream. The
                        // attachment is skipped, recorded as not sent and not disposed.
                        if (data == null) {
                            Logger.LogWarning(
                                "Attachment {Name} for invoice {InternalInvoiceNumber} is null",
                                metaData.Name ?? name,
                                savedInvoice.InternalInvoiceNumber
                            );
                            notSent.Add(attr.Id);
                            continue;
                        }
                        // A failed upload is logged and the loop moves on, so one bad attachment
                        // does not stop the invoice or the remaining attachments; its source
                        // attachment is kept. The stream is disposed after the try either way.
                        try {
                            // The metadata name is preferred over the name from the download or
                            // stream, and MimeType is taken as non-null.
                            await SendAttachment(
                                orgNumber,
                                savedInvoice.InternalInvoiceNumber,
                                data,
                                metaData.Name ?? name,
                                metaData.MimeType!
                            );
                        }
                        catch (Exception e) {
                            Logger.LogError(e,
                                "Failed to send attachment {Name} for invoice {InternalInvoiceNumber}",
                                metaData.Name ?? name,
                                savedInvoice.InternalInvoiceNumber);
                            notSent.Add(attr.Id);
                        }

                        await data.DisposeAsync();
                    }

                    // Add audit log when attachments are added
                    if (!string.IsNullOrEmpty(savedInvoice.InternalInvoiceNumber)) {
                        // The posted value counts the attachments listed on the source invoice,
                        // not those uploaded. With three listed and one failed upload, "3" is
                        // still posted, and an invoice without attachments posts "0".
                        await Client.Post(orgNumber, savedInvoice.InternalInvoiceNumber, "CHANGED_SET_ADDED",
                            invoice.AttachmentsMeta.Count.ToString(),
                            "invoiceField.attachments");
                    }

                    // The receipt returned by voiding is not used.
                    await VoidInvoice(savedInvoice);

                    // Source attachments are deleted only after the void step. If anything earlier
                    // in this invoice throws, the attachments stay in place, and so does each one
                    // that was not uploaded.
                    foreach (var attr in invoice.AttachmentsMeta) {
                        if (notSent.Contains(attr.Id)) continue;
                        await DeleteAttachment(attr.Id);
                    }
                }
            });
        }

        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.UnitOfMeasure)) {
            parts.Add(IntegrationPart.ImportUnitOfMeasure.Key, async lsr => {
                var uoms = await RetrieveUoms(lsr);
                Logger.LogInformation("Found {UomCount} units of measure", uoms.Count);
                await SendUoms(orgNumber, uoms);
            });
        }

        // This if has no braces, so only the next Add depends on the PreBooking feature and the
        // parts after it are always registered.
        if (ic.Organization.IsFeatureEnabled(IntegrationFeature.PreBooking))
            parts.Add(IntegrationPart.ExportPrelInvoices.Key, async _ => {
                // Export and status parts select invoices by status, with updateTime compared
                // against JobStartTime. That time is written with seconds and a UTC offset such as
                // +01:00.
                await DoPagination(
                    "Preliminary",
                    orgNumber,
                    $"status:{InvoiceStatus.ReadyPrelReg.EnumMember()} AND updateTime<:'{JobStartTime:yyyy-MM-dd'T'HH:mm:sszzz}'",
                    SendPreliminaryInvoices
                );
            });

        parts.Add(IntegrationPart.ExportDefInvoices.Key, async _ => {
            await DoPagination(
                "Definitive",
                orgNumber,
                $"status:{InvoiceStatus.ReadyDefReg.EnumMember()} AND updateTime<:'{JobStartTime:yyyy-MM-dd'T'HH:mm:sszzz}'",
                async invoices => {
                    // Each page is split on ErpPrelBookingDate. Invoices with a value go to the
                    // preliminary-to-definitive call, the rest are posted as definitive, and both
                    // calls run concurrently. In a page of five where two have the date, two go to
                    // PostPrelToDefInvoices and three to PostDefinitiveInvoices. Task.WhenAll
                    // keeps task order, so the flattened list holds the prel-to-def receipts
                    // first.
                    var receipts = await Task.WhenAll(
                        SendPrelToDefInvoices(invoices.FindAll(i => i.ErpPrelBookingDate.HasValue)),
                        SendDefinitiveInvoices(invoices.FindAll(i => !i.ErpPrelBookingDate.HasValue))
                    );
                    return receipts.SelectManyAsList(r => r);
                }
            );
        });

        // Receipts from checking each page are gathered and posted once after the last page.
        parts.Add(IntegrationPart.CheckPrelStatus.Key, async _ => {
            await DoPagination(
                "Awaiting Preliminary",
                orgNumber,
                $"status:{InvoiceStatus.AwaitingPrelReg.EnumMember()} AND updateTime<:'{JobStartTime:yyyy-MM-dd'T'HH:mm:sszzz}'",
                CheckPrelStatus
            );
        });

        parts.Add(IntegrationPart.CheckDefStatus.Key, async _ => {
            await DoPagination(
                "Awaiting Definitive",
                orgNumber,
                $"status:{InvoiceStatus.AwaitingDefReg.EnumMember()} AND updateTime<:'{JobStartTime:yyyy-MM-dd'T'HH:mm:sszzz}'",
                CheckDefStatus
            );
        });

        // Paid status is read from the ERP by last-run timestamp rather than by paging platform
        // invoices, and all receipts are posted in one call.
        parts.Add(IntegrationPart.CheckPaidStatus.Key, async lsr => {
            var receipts = await CheckPaidStatus(lsr);
            Logger.LogInformation("Found {Count} paid invoices", receipts.Count);
            await SendReceipts(orgNumber, receipts);
        });

        return Task.CompletedTask;
    }

    private async Task<(List<Currency>, List<ExchangeRate>)> RetrieveCurrencies(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetCurrencies(lastSuccessfulRun);
    }

    private async Task SendCurrencies(string organizationNumber, List<Currency> currencies) {
        await Client.Put(organizationNumber, currencies);
    }

    /// <summary>
    /// Values is assigned before the validation filter, so it lists every returned account's id.
    /// Only accounts passing EntityValidationUtil.Validate are returned for sending.
    /// </summary>
    private async Task<(List<Account>, ErpRulesUpdate?)> RetrieveAccounts(DateTimeOffset? lastSuccessfulRun) {
        var (accounts, rules) = await Api.GetAccounts(lastSuccessfulRun);
        if (rules != null) rules.Values = accounts.SelectAsList(a => a.ExternalId);
        return (accounts.WhereAsList(EntityValidationUtil.Validate), rules);
    }

    private async Task SendAccounts(string organizationNumber, List<Account> accounts) {
        await Client.Put(organizationNumber, accounts);
    }

    private async Task<(List<Supplier>, ErpRulesUpdate?)> RetrieveSuppliers(DateTimeOffset? lastSuccessfulRun) {
        var (suppliers, rules) = await Api.GetSuppliers(lastSuccessfulRun);
        if (rules != null) rules.Values = suppliers.SelectAsList(s => s.ExternalId);
        return (suppliers.WhereAsList(EntityValidationUtil.Validate), rules);
    }

    private async Task SendSuppliers(string organizationNumber, List<Supplier> suppliers) {
        await Client.Put(organizationNumber, suppliers);
    }

    private async Task<List<VatCode>> RetrieveVatCodes(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetVatCodes(lastSuccessfulRun);
    }

    private async Task SendVatCodes(string organizationNumber, List<VatCode> vatCodes) {
        await Client.Put(organizationNumber, vatCodes);
    }

    private async Task<List<DeferralCode>> RetrieveDeferralCodes(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetDeferralCodes(lastSuccessfulRun);
    }

    private async Task SendDeferralCodes(string organizationNumber, List<DeferralCode> deferralCodes) {
        await Client.Put(organizationNumber, deferralCodes);
    }

    private async Task<(List<DimensionType>, List<DimensionValue>, List<ErpRulesUpdate>)> RetrieveDimensions(DateTimeOffset? lastSuccessfulRun) {
        var (dimTypes, dimValues, rulesUpdates) = await Api.GetDimensions(lastSuccessfulRun);
        // For each rules update, Values becomes the external ids of the dimension values whose
        // type's external id equals the update's RegisterExternalId. A register with no matching
        // values gets an empty list.
        rulesUpdates.ForEach(rulesUpdate => rulesUpdate.Values = dimValues.FindAll(dv => dv.Type.ExternalId == rulesUpdate.RegisterExternalId).SelectAsList(dv => dv.ExternalId));
        return (dimTypes, dimValues, rulesUpdates);
    }

    private async Task SendDimensionTypes(string organizationNumber, List<DimensionType> dimensionTypes) {
        await Client.Put(organizationNumber, dimensionTypes);
    }

    private async Task SendDimensionValues(string organizationNumber, string type, List<DimensionValue> dimensions) {
        await Client.Put(organizationNumber, type, dimensions);
    }

    private async Task<(List<Project>, List<ProjectTask>, ErpRulesUpdate?)> RetrieveProjects(DateTimeOffset? lastSuccessfulRun) {
        var (projects, projectTasks, rulesUpdate) = await Api.GetProjects(lastSuccessfulRun);
        // Rule values are the external ids of all returned projects.
        if (rulesUpdate != null) rulesUpdate.Values = projects.SelectAsList(p => p.ExternalId);
        return (projects, projectTasks, rulesUpdate);
    }

    private async Task SendProjects(string organizationNumber, List<Project> projects) {
        await Client.Put(organizationNumber, projects);
    }

    private async Task SendProjectTasks(string organizationNumber, string project, List<ProjectTask> projectTasks) {
        await Client.Put(organizationNumber, project, projectTasks);
    }

    private async Task<List<Inventory>> RetrieveInventory(DateTimeOffset? lastSuccessfulRun) {
        var inventories = await Api.GetInventory(lastSuccessfulRun);
        // Inventory entries failing EntityValidationUtil.Validate are dropped before sending.
        return inventories.WhereAsList(EntityValidationUtil.Validate);
    }

    private async Task SendInventory(string organizationNumber, List<Inventory> inventory) {
        await Client.Put(organizationNumber, inventory);
    }

    private async Task<List<Period>> RetrievePeriods(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetPeriods(lastSuccessfulRun);
    }

    private async Task SendPeriods(string organizationNumber, List<Period> periods) {
        await Client.Put(organizationNumber, periods);
    }

    private async Task SendAccountingRules(
        string organizationNumber,
        ErpRulesUpdate rulesUpdate
    ) {
        await Client.Put(organizationNumber, rulesUpdate);
    }

    private async Task<List<PurchaseOrder>> RetrievePurchaseOrders(DateTimeOffset? lastSuccessfulRun) {
        // Purchase orders are not part of IErpApi, so the API instance is checked for IPoErpApi at
        // call time.
        if (Api is IPoErpApi erpPoEnabled) return await erpPoEnabled.GetPurchaseOrders(lastSuccessfulRun);

        throw new NotSupportedException();
    }

    private async Task SendPurchaseOrders(string organizationNumber, List<PurchaseOrder> purchaseOrders) {
        await Client.Put(organizationNumber, purchaseOrders);
    }

    private async Task<List<Uom>> RetrieveUoms(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetUoms(lastSuccessfulRun);
    }

    private async Task SendUoms(string organizationNumber, List<Uom> uoms) {
        await Client.Put(organizationNumber, uoms);
    }

    private async Task<List<Invoice>> RetrieveInvoices(DateTimeOffset? lastSuccessfulRun) {
        return await Api.GetInvoices(lastSuccessfulRun);
    }

    private async Task<InvoiceReceipt?> VoidInvoice(Invoice invoice) {
        return await Api.VoidInvoice(invoice);
    }

    private async Task<AttachmentMetaData> RetrieveAttachment(string attachmentId) {
        return await Api.GetAttachment(attachmentId);
    }

    private async Task DeleteAttachment(string attachmentId) {
        await Api.DeleteAttachment(attachmentId);
    }

    private async Task<Invoice> SendInvoice(string organizationNumber, Invoice invoice) {
        // extractAttachments is false because attachments are uploaded one by one once the invoice
        // has been saved and has an internal number.
        return await Client.Put(organizationNumber, invoice, null, extractAttachments: false);
    }

    private async Task SendAttachment(
        string organizationNumber,
        string? internalInvoiceNumber,
        Stream data,
        string? name,
        string mimeType
    ) {
        await Client.Post(organizationNumber, internalInvoiceNumber, data, name, mimeType, extractUrl: true);
    }

    private async Task<List<InvoiceReceipt>> SendPreliminaryInvoices(List<Invoice> invoices) {
        return await Api.PostPreliminaryInvoices(invoices);
    }

    private async Task<List<InvoiceReceipt>> SendPrelToDefInvoices(List<Invoice> invoices) {
        return await Api.PostPrelToDefInvoices(invoices);
    }

    private async Task<List<InvoiceReceipt>> SendDefinitiveInvoices(List<Invoice> invoices) {
        return await Api.PostDefinitiveInvoices(invoices);
    }

    private async Task SendReceipts(string organizationNumber, List<InvoiceReceipt> receipts) {
        await Client.Post(organizationNumber, receipts);
    }

    private async Task<List<InvoiceReceipt>> CheckPrelStatus(List<Invoice> invoices) {
        return await Api.CheckPreliminaryStatus(invoices);
    }

    private async Task<List<InvoiceReceipt>> CheckDefStatus(List<Invoice> invoices) {
        return await Api.CheckDefinitiveStatus(invoices);
    }

    private async Task<List<InvoiceReceipt>> CheckPaidStatus(DateTimeOffset? lastSuccessfulRun) {
        return await Api.CheckPaidStatus(lastSuccessfulRun);
    }

    /// <summary>
    /// Requests pages of platform invoices matching the query, starting at page 1, and hands each
    /// page to action. It gathers the returned receipts until a page reports LastPage. Any
    /// exception while paging or in action is logged and swallowed, and the finally block still
    /// posts the receipts gathered so far, even an empty list. If page 3 fails, the receipts from
    /// pages 1 and 2 are posted. An exception from that final post is not caught here.
    /// </summary>
    private async Task DoPagination(string type, string orgNumber, string query, Func<List<Invoice>, Task<List<InvoiceReceipt>>> action) {
        var allReceipts = new List<InvoiceReceipt>();

        try {
            var pageNr = 1;
            Page<Invoice> page;

            do {
                // pageNr++ passes the current number and then advances it, so requests go to page
                // 1, then 2, then 3.
                page = await Client.GetInvoices(orgNumber, pageNr++, query: query);
                var invoices = page.Content;

                var receipts = await action(invoices);
                allReceipts.AddRange(receipts);
            } while (!page.LastPage);
        }
        catch (Exception e) {
            Logger.LogError(e, "Error handling {Type} invoices", type);
        }
        finally {
            Logger.LogInformation("Sending {Count} {Type} receipts", allReceipts.Count, type);
            await SendReceipts(orgNumber, allReceipts);
        }
    }
}
