/*
 * Declares an IApi-based contract for reading historical invoices over a date range and fetching
 * attachment data from a metadata descriptor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

namespace Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;

public interface IInvoiceHistoryApi : IApi
{
    /// <summary>
    /// All three parameters are nullable, so callers may leave either date bound or the flag unset.
    /// </summary>
    Task<List<Invoice>> GetHistoryInvoices(DateTime? fromDate, DateTime? toDate, bool? createRegistry);
    Task<AttachmentMetaData> GetAttachment(AttachmentMetaData attachmentMetaData);
}
