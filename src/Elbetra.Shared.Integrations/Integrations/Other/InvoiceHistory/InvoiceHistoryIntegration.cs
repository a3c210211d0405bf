/*
 * Runs a one-time import of historical invoices for an organization. When the organization has an
 * ERP configured, AddJobParts first checks that all of the ERP's register imports have succeeded,
 * and otherwise interrupts with a Waiting status. It then registers a single job part that fetches
 * invoices from the adapter and sends each one to the Elbetra client. It also copies every
 * retrievable attachment onto the created invoice. The configuration's Active flag is cleared when
 * that part ends, whether it succeeded or threw.
 */
using System.Net;
using Flurl.Http;
using Microsoft.Extensions.Logging;
using Quartz;
using Elbetra.Shared.Integrations.Exceptions;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http;

namespace Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;

public class InvoiceHistoryIntegration : IntegrationJob<InvoiceHistoryApiAdapter>
{
    private readonly ElbetraClient _client;

    public InvoiceHistoryIntegration(ILogger<IntegrationJob<InvoiceHistoryApiAdapter>> logger,
        InvoiceHistoryApiAdapter api, ElbetraClient client) : base(logger, api)
    {
        _client = client;
    }


    /// <summary>
    /// Throws before registering any part when a required register import is incomplete.
    /// </summary>
    protected override async Task AddJobParts(IntegrationConfiguration ic,
        Dictionary<string, Func<DateTimeOffset?, Task>> jobParts)
    {
        string orgNumber = ic.Organization.OrganizationNumber!;

        ArgumentNullException.ThrowIfNull(ic.Organization.OrganizationNumber);

        // The register check applies only when an ERP is set; without one, the history part is
        // registered straight away.
        if (ic.Organization.Settings?.Erp != null)
        {
            // The ERP's configuration is looked up by the tag integration:{erp}, and only the
            // first result is used.
            List<IntegrationConfiguration> ics = await Client.GetIntegrationConfigByOrganization(orgNumber, $"integration:{ic.Organization.Settings.Erp}");
            if (!ics.TryGetFirst(out IntegrationConfiguration? orgErpIc))
                ArgumentNullException.ThrowIfNull(orgErpIc);
           
            List<IntegrationPart> importParts =
            [
                IntegrationPart.ImportAccounts,
                IntegrationPart.ImportSuppliers,
                IntegrationPart.ImportCurrencies,
                IntegrationPart.ImportDimensions
            ];

            // Feature flags extend the required parts; for example, an organization with Project
            // enabled must also have a successful ImportProjects.
            if (ic.Organization.IsFeatureEnabled(IntegrationFeature.Project))
                importParts.Add(IntegrationPart.ImportProjects);
            if (ic.Organization.IsFeatureEnabled(IntegrationFeature.VatCode))
                importParts.Add(IntegrationPart.ImportVatCodes);
            if (ic.Organization.IsFeatureEnabled(IntegrationFeature.DeferralCode))
                importParts.Add(IntegrationPart.ImportDeferralCodes);

            foreach (IntegrationPart integrationPart in importParts)
            {
                orgErpIc.PartFeedbacks.TryGetValue(integrationPart.Key, out JobFeedback? feedback);

                // A part with no feedback entry also counts as incomplete, because a null
                // feedback's status is not Success.
                bool incomplete = feedback?.Status != JobStatus.Success;
                
                if (incomplete)
                {
                    throw new IntegrationInterruptedException("Register imports must be successful before invoice history, skipping...", JobStatus.Waiting);
                }
            }
        }

        // The last-successful-run argument is ignored, so every run fetches the full history from
        // the adapter.
        jobParts.Add(IntegrationPart.ImportInvoiceHistory.Key, async _ =>
        {
            try
            {
                ic.TryGetProperty("createRegistry", out bool createRegistry);
                
                List<Invoice> invoices = await RetrieveInvoices();
                List<(Invoice, int)> invoiceList = invoices.WithIndex().ToList();
                // All invoices are checked before any is sent, so a single missing IncomingId
                // stops the whole batch with an Error status.
                if (invoiceList.Any(q => string.IsNullOrEmpty(q.Item1.IncomingId)))
                    throw new IntegrationInterruptedException("Invoices must have an IncomingId to be imported.", JobStatus.Error);
                
                int count = invoiceList.Count;
                
                foreach ((Invoice invoice, int index) in invoiceList)
                {
                    // Progress is logged for indexes 0, 100, 200 and so on.
                    Logger.LogProgressIf(index % 100 == 0, "Sending Invoice", index, count);

                    string internalInvoiceNumber;
                    try
                    {
                        Invoice createdInvoice = await SendInvoice(orgNumber, invoice, createRegistry);
                        internalInvoiceNumber = createdInvoice.InternalInvoiceNumber;
                    }
                    catch (FlurlHttpException ex)
                    {
                        // A 409 Conflict means the invoice already exists, and continue skips it
                        // together with its attachments.
                        if (ex.StatusCode.IsStatusCode(HttpStatusCode.Conflict))
                        {
                            Logger.LogInformation("Invoice externalId {ExternalId} already exists, skipping...", invoice.ExternalId);
                            continue;
                        }

                        Logger.LogError("Failed to send invoice {ExternalId}", invoice.ExternalId);
                        // Other HTTP failures propagate to the outer catch, which logs again and
                        // ends the part.
                        throw;
                    }
                    
                    
                    var attachments = invoice.AttachmentsMeta;
                    foreach (AttachmentMetaData attachmentMetaData in attachments)
                    {
                        // A null result from the adapter means the attachment is skipped.
                        AttachmentMetaData? metaData = await RetrieveAttachment(attachmentMetaData);
                        if(metaData == null)
                            continue;
                        
                        Stream data = Stream.Null;
                        string fileName = string.Empty;

                        // URL metadata is downloaded, and stream metadata supplies its own stream;
                        // any other subtype leaves an empty stream and file name.
                        switch (metaData)
                        {
                            case AttachmentUrlMetaData umd:
                                (data, fileName) = await HttpUtil.GetFile(umd.Url);
                                break;
                            case AttachmentStreamMetaData smd:
                                data = smd.File;
                                fileName = smd.Name;
                                break;
                        }
                        
                    try
                    {
                        // The metadata name wins over the downloaded file name. A failed upload is
                        // only logged, so the remaining attachments and invoices are still sent.
                        await SendAttachment(orgNumber, internalInvoiceNumber, data, metaData.Name ?? fileName, metaData.MimeType);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Failed to send attachment {Name} for invoice iin {InternalInvoiceNumber}", metaData.Name ?? fileName, internalInvoiceNumber);
                    }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to import invoice history for organization {OrganizationNumber}", orgNumber);
                throw;
            }
            finally
            {
                // This runs on success and failure alike.
                ic.Active = false;
            }
        });
    }

    private async Task<List<Invoice>> RetrieveInvoices()
    {
        return await Api.GetHistoryInvoices();
    }

    private async Task<Invoice> SendInvoice(string organizationNumber, Invoice invoice, bool createRegistry)
    {
        // The header marks this request with the client's ignore-logging flag.
        return await Client.Put(organizationNumber, invoice, new Dictionary<string, string> { { FlurlExtensions.IgnoreLoggingHeader, "true" } }, null, false, createRegistry);
    }

    private async Task<AttachmentMetaData?> RetrieveAttachment(AttachmentMetaData attachmentMetaData)
    {
        return await Api.GetAttachment(attachmentMetaData);
    }

    private async Task SendAttachment(string organizationNumber, string internalInvoiceNumber, Stream data, string name, string mimeType)
    {
        await Client.Post(organizationNumber, internalInvoiceNumber, data, name, mimeType, true);
    }
    
    /// <summary>
    /// The injected client is returned regardless of the job context.
    /// </summary>
    protected override ElbetraClient GetClient(IJobExecutionContext context) => _client;
}
