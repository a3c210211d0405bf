/*
 * Extends both API contracts with asynchronous reads of purchase orders and purchase receipts; the
 * optional filters default to null when callers omit them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;

namespace Elbetra.Shared.Integrations.Integrations.API;

public interface IPoErpApi : IErpApi, IApi
{
    Task<List<PurchaseOrder>> GetPurchaseOrders(DateTimeOffset? lastSuccessfulRun = null);
    Task<List<PurchaseReceipt>> GetPurchaseReceipts(string invoiceDate, string purchaseOrderNumbers, PurchaseReceiptMode? mode = null, DateTimeOffset? lastSuccessfulRun = null);
}
