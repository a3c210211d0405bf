/*
 * Wraps the Elbetra REST API for integrations. Subclasses supply an authenticated
 * BearerTokenClient, and every method builds its URL from ApiPath and then calls that client. Read
 * methods either fetch a single page or go through GetJsonFetchAll, which follows the server's
 * paging until the last page and merges the contents. Bulk write methods return early on an empty
 * list; otherwise they hand the list to PaginateAsync with a batch size. A static timestamp and a
 * keyed lock are shared across all instances, so concurrent callers share one connection-test
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AsyncKeyedLock;
using Flurl.Http;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Extensions.Date;
using Elbetra.Shared.Util.Http;
using Elbetra.Shared.Util.Http.Client;
using AccountDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using AccountingRuleDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using CurrencyDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using CustomerDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CustomerDTO;
using DeferralDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;
using DimensionDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using FeatureFlagDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.FeatureFlagDTO;
using IntegrationConfigurationDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using InventoryDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;
using InvoiceDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using OrganizationDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using PageDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PageDTO;
using PeriodDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PeriodDTO;
using ProjectDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using PurchaseOrderDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;
using ReceiptDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using SupplierDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using UomDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO;
using UserDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UserDTO;
using VatCodeDTO = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;
using Attachment = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO.Attachment;
using Invoice = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO.Invoice;
using Notification = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.NotificationDTO.Notification;
using MimeType = Elbetra.Shared.Util.Common.MimeType;
using Integration = Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client
{
    public abstract class ElbetraClient
    {
        /// <summary>
        /// Batch size passed to PaginateAsync by most bulk writes. Purchase orders use 20 and
        /// accounting rules use 100 instead.
        /// </summary>
        private const int DefaultPageSize = 200;

        // Quick and dirty strategy to avoid spamming connection test when multiple concurrent invoice exports are started
        private static readonly AsyncKeyedLocker<string> locker = new();
        /// <summary>
        /// Static, so the last successful ping time is shared by every subclass and instance. Null
        /// means no connection is currently known, either because nothing has been pinged yet or
        /// because the last ping failed.
        /// </summary>
        private static DateTime? lastEstablishedConnection = null;

        /// <summary>
        /// Each subclass decides how the bearer token is obtained. Every request in this class goes
        /// through this client.
        /// </summary>
        protected abstract BearerTokenClient Client { get; }
        /// <summary>
        /// Expression-bodied, so each access calls UrlPath.Create() again and every method starts
        /// from a fresh API base path.
        /// </summary>
        protected static UrlPath ApiPath => UrlPath.Create().AddPath(Endpoint.Path.Api);

        /// <summary>
        /// Returns true without a request if a ping succeeded less than two minutes ago. For
        /// example, if the ping succeeded at T, a call at T+90s returns true immediately, while a
        /// call at T+121s pings again.
        /// </summary>
        public async Task<bool> IsConnectionEstablished()
        {
            // Lock-free fast path. Most concurrent callers inside the two-minute window never
            // touch the lock.
            if (lastEstablishedConnection.HasValue && !lastEstablishedConnection.Value.AddMinutes(2).IsInPast()) return true;

            // All callers use the same key, the Elbetra integration name, so at most one ping is
            // in flight at a time. The using scope covers the catch block as well, so the lock is
            // released on both outcomes.
            using var _ = await locker.LockAsync(Integration.IntegrationName.Elbetra.EnumMember(), false);
            try
            {
                // Checked again under the lock. A caller that waited while another caller pinged
                // successfully returns true here instead of sending a second ping.
                if (lastEstablishedConnection.HasValue && !lastEstablishedConnection.Value.AddMinutes(2).IsInPast()) return true;

                var path = ApiPath.AddPath(Endpoint.Path.Static).AddPath(Endpoint.Ping);
                // Only the fact that the call completes matters; the response text is discarded.
                // An HTTP failure raises FlurlHttpException, which is handled below.
                await Client.GetText(path);
                // Stored in UTC. This is set only after a ping succeeds.
                lastEstablishedConnection = DateTime.UtcNow;
                return true;
            }
            catch (Flurl.Http.FlurlHttpException)
            {
                // Clearing the timestamp makes the next caller ping again rather than reuse an old
                // success. Exceptions other than FlurlHttpException are not caught here and
                // propagate.
                lastEstablishedConnection = null;
                return false;
            }
        }

        /// <summary>
        /// Looks up the flag by name across all pages. Returns false when no flag matches or when
        /// the first match is not enabled.
        /// </summary>
        public async Task<bool> IsFeatureEnabled(FeatureFlagDTO.Feature feature, Dictionary<string, string> headers = null)
        {
            // The query string takes the form "name:" followed by the feature's enum member value.
            var path = ApiPath
                .AddPath(Endpoint.FeatureFlags)
                .AddParam(Endpoint.Param.Query, $"name:{feature.EnumMember()}");

            var featureFlag = await GetJsonFetchAll<FeatureFlagDTO.FeatureFlag>(path, headers);
            return featureFlag.FirstOrDefault()?.Enabled ?? false;
        }

        /// <summary>
        /// Same endpoint family as GetIntegrationConfigByOrganization, but under the customers
        /// sub-path. It also always sends the ignore-logging header.
        /// </summary>
        public async Task<List<IntegrationConfigurationDTO.IntegrationConfiguration>> GetIntegrationConfigByCustomer(string orgNumber, string query = null)
        {
            // The query parameter is added only when non-empty, so passing null or "" returns
            // every configuration for the organization number.
            var path = ApiPath
                .AddPath(Endpoint.IntegrationConfiguration)
                .AddPath(Endpoint.Path.Customers)
                .AddParam(Endpoint.Param.OrganizationNumbers, orgNumber)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query)
                .Expand(ElbetraClientExpand.IntegrationConfigExpands);

            // A new header dictionary is built on every call. Callers cannot pass extra headers
            // through this method.
            return await GetJsonFetchAll<IntegrationConfigurationDTO.IntegrationConfiguration>(path, new() { { FlurlExtensions.IgnoreLoggingHeader, "true" } });
        }

        /// <summary>
        /// Used by HasActiveIntegrationConfiguration with a combined integration and active filter.
        /// Results include the configured expands and cover all pages.
        /// </summary>
        public async Task<List<IntegrationConfigurationDTO.IntegrationConfiguration>> GetIntegrationConfigByOrganization(string orgNumber, string query = null)
        {
            var path = ApiPath
                .AddPath(Endpoint.IntegrationConfiguration)
                .AddPath(Endpoint.Path.Organizations)
                .AddParam(Endpoint.Param.OrganizationNumbers, orgNumber)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query)
                .Expand(ElbetraClientExpand.IntegrationConfigExpands);

            return await GetJsonFetchAll<IntegrationConfigurationDTO.IntegrationConfiguration>(path);
        }

        /// <summary>
        /// Without a query this fetches every customer, page by page, with whatever headers the
        /// caller supplies.
        /// </summary>
        public async Task<List<CustomerDTO.Customer>> GetCustomers(string query = null, Dictionary<string, string> headers = null)
        {
            var path = ApiPath
                .AddPath(Endpoint.Path.Customers)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query);

            return await GetJsonFetchAll<CustomerDTO.Customer>(path, headers);
        }

        /// <summary>
        /// Expects exactly one match. Zero matches or more than one throw a plain Exception whose
        /// message includes the organization number.
        /// </summary>
        public async Task<OrganizationDTO.Organization> GetOrganization(string orgNumber)
        {
            // The organization number is wrapped in single quotes inside the query expression.
            var path = ApiPath
                .AddPath(Endpoint.Path.Organizations)
                .AddParam(Endpoint.Param.Query, $"orgNumber:'{orgNumber}'");

            // Reads a single page with the server's default paging rather than following all
            // pages. Only the matches on that page are counted.
            var page = await Client.GetJson<PageDTO.Page<OrganizationDTO.Organization>>(path);
            if (page.Content.IsEmpty()) throw new Exception($"Organization with orgNumber: {orgNumber} not found");
            if (page.Content.Count > 1) throw new Exception($"Multiple organizations with orgNumber: {orgNumber} found");

            return page.Content.First();
        }

        /// <summary>
        /// Returns one page of invoices, not all of them. Callers page manually using the Page
        /// type.
        /// </summary>
        public async Task<PageDTO.Page<Invoice>> GetInvoices(string organizationNumber, int page = 1, int pageSize = 30, string query = null, string[] expand = null, List<CreationType> creationTypes = null)
        {
            // Page sizes above 100 are rejected before any request is sent.
            if (pageSize > 100)
            {
                throw new ArgumentException("pageSize cannot be greater than 100");
            }

            // Pages are numbered from 1, so 0 or a negative page throws.
            if (page < 1)
            {
                throw new ArgumentException("page cannot be less than 1");
            }

            // Replacing null with an empty list lets the condition below skip the creation-types
            // parameter.
            creationTypes ??= new List<CreationType>();
            // Creation types are joined with commas, so two types A and B become the single value
            // "A,B". When expand is null, the default invoice expands are used.
            var path = ApiPath
                .AddPath(Endpoint.Invoices)
                .AddParam(Endpoint.Param.OrganizationNumbers, organizationNumber)
                .AddParam(Endpoint.Param.Page, page)
                .AddParam(Endpoint.Param.Size, pageSize)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query)
                .AddParamIf(creationTypes.IsNotEmpty(), Endpoint.Param.CreationTypes, string.Join(',', creationTypes.Select(ct => ct.EnumMember())))
                .Expand(expand ?? ElbetraClientExpand.InvoiceExpands);

            return await Client.GetJson<PageDTO.Page<Invoice>>(path);
        }

        /// <summary>
        /// Fetches page 1 (size 30) filtered by invoice id and expands only originalData. If no
        /// invoice matches, First() throws InvalidOperationException.
        /// </summary>
        public async Task<InvoiceDTO.OriginalData> GetOriginalData(string organizationNumber, string id)
        {
            var invoice = await GetInvoices(organizationNumber, query: $"id:'{id}'", expand: ["originalData"]);
            return invoice.Content.First().OriginalData;
        }

        /// <summary>
        /// The auth id is appended as a path segment, so the user is addressed directly by id.
        /// </summary>
        public async Task<UserDTO.User> GetUser(string authId)
        {
            var path = ApiPath
                .AddPath(Endpoint.Users)
                .AddPath(authId);
            return await Client.GetJson<UserDTO.User>(path);
        }

        /// <summary>
        /// Returns every dimension type for the organization across all pages, optionally filtered
        /// by query.
        /// </summary>
        public async Task<List<DimensionDTO.DimensionType>> GetDimensionTypes(string organizationNumber, string query = null)
        {
            var path = ApiPath
                .AddPath(Endpoint.DimensionType)
                .AddParam(Endpoint.Param.OrganizationNumbers, organizationNumber)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query);

            return await GetJsonFetchAll<DimensionDTO.DimensionType>(path);
        }

        /// <summary>
        /// Fetches all matching purchase orders with the purchase-order expands applied.
        /// </summary>
        public async Task<List<PurchaseOrderDTO.PurchaseOrder>> GetPurchaseOrders(string organizationNumber, string query = null)
        {
            var path = ApiPath
                .AddPath(Endpoint.PurchaseOrder)
                .AddParam(Endpoint.Param.OrganizationNumbers, organizationNumber)
                .AddParamIf(!string.IsNullOrEmpty(query), Endpoint.Param.Query, query)
                .Expand(ElbetraClientExpand.PurchaseOrderExpands);

            return await GetJsonFetchAll<PurchaseOrderDTO.PurchaseOrder>(path);
        }

        /// <summary>
        /// Sends the whole set of auth ids as one query parameter in a single request; no paging is
        /// done here. The response is read directly into a HashSet.
        /// </summary>
        public async Task<HashSet<UserDTO.User>> GetUsers(HashSet<string> authIds)
        {
            var path = ApiPath
                .AddPath(Endpoint.Users)
                .AddPath("findAll")
                .AddParam("authIds", authIds);

            return await Client.GetJson<HashSet<UserDTO.User>>(path);
        }

        /// <summary>
        /// The storage key is derived from identifier and integration. Delete uses the same
        /// TokenUtil derivation, so a token stored under this key is the one removed there.
        /// </summary>
        public async Task<Token> GetToken(string identifier, Integration.IntegrationName integrationName)
        {
            var key = TokenUtil.GetTokenKeyword(identifier, integrationName);
            return await GetToken(key);
        }

        /// <summary>
        /// Plain GET of the token stored under the key, with the key placed as a path segment.
        /// </summary>
        private async Task<Token> GetToken(string key)
        {
            var path = ApiPath
                .AddPath(Endpoint.Tokens)
                .AddPath(key);

            return await Client.GetJson<Token>(path);
        }

        /// <summary>
        /// This and the other list Puts share one pattern. An empty list returns without any
        /// request. Otherwise PaginateAsync is called with the batch size, and each callback
        /// performs a PUT of p with h and the optional serializer settings to the same URL.
        /// </summary>
        public async Task Put(string organizationNumber, List<CurrencyDTO.Currency> currencies, JsonSerializerSettings settings = null)
        {
            if (currencies.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Currency)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await currencies.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Accounts are written in batches of DefaultPageSize to the account endpoint for the
        /// organization.
        /// </summary>
        public async Task Put(string organizationNumber, List<AccountDTO.Account> accounts, JsonSerializerSettings settings = null)
        {
            if (accounts.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Account)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await accounts.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Inventory items are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<InventoryDTO.Inventory> inventory, JsonSerializerSettings settings = null)
        {
            if (inventory.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Inventory)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await inventory.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Suppliers are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<SupplierDTO.Supplier> suppliers, JsonSerializerSettings settings = null)
        {
            if (suppliers.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Supplier)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await suppliers.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// VAT codes are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<VatCodeDTO.VatCode> vatCodes, JsonSerializerSettings settings = null)
        {
            if (vatCodes.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.VatCode)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await vatCodes.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Deferral codes are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<DeferralDTO.DeferralCode> deferralCodes, JsonSerializerSettings settings = null)
        {
            if (deferralCodes.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.DeferralCode)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await deferralCodes.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Dimension types go to the same endpoint that GetDimensionTypes reads from.
        /// </summary>
        public async Task Put(string organizationNumber, List<DimensionDTO.DimensionType> dimensionTypes, JsonSerializerSettings settings = null)
        {
            if (dimensionTypes.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.DimensionType)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await dimensionTypes.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Values are nested under their dimension type, giving a path of the form dimension-type /
        /// {type} / dimension-value. The type string is used as a path segment exactly as given.
        /// </summary>
        public async Task Put(string organizationNumber, string type, List<DimensionDTO.DimensionValue> dimensionValues, JsonSerializerSettings settings = null)
        {
            if (dimensionValues.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.DimensionType)
                .AddPath(type)
                .AddPath(Endpoint.DimensionValue)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await dimensionValues.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Projects are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<ProjectDTO.Project> projects, JsonSerializerSettings settings = null)
        {
            if (projects.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Project)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await projects.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Tasks are nested under the given project, with the project string used as a path
        /// segment.
        /// </summary>
        public async Task Put(string organizationNumber, string project, List<ProjectDTO.ProjectTask> projectTasks, JsonSerializerSettings settings = null)
        {
            if (projectTasks.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Project)
                .AddPath(project)
                .AddPath(Endpoint.ProjectTask)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await projectTasks.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// A single PUT with no batching and no custom serializer settings.
        /// </summary>
        public async Task Put(Token token)
        {
            var path = ApiPath
                .AddPath(Endpoint.Tokens);

            await Client.PutJson(path, token);
        }

        /// <summary>
        /// Uses PATCH rather than PUT, unlike the other bulk writes, and targets the
        /// project-manager path under projects.
        /// </summary>
        public async Task Patch(string organizationNumber, List<ProjectDTO.ProjectManager> projectManagers, JsonSerializerSettings settings = null)
        {
            if (projectManagers.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Project)
                .AddPath(Endpoint.ProjectManager)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await projectManagers.PaginateAsync(DefaultPageSize, (p, h) => Client.PatchJson(path, p, h, settings));
        }

        /// <summary>
        /// Periods are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<PeriodDTO.Period> periods, JsonSerializerSettings settings = null)
        {
            if (periods.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Period)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await periods.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// This method has no empty check. The order matters: unless OnlyRules is set, the whole
        /// update object is sent first, and only then are the rules themselves sent in batches of
        /// 100.
        /// </summary>
        public async Task Put(string organizationNumber, AccountingRuleDTO.ErpRulesUpdate rulesUpdate, JsonSerializerSettings settings = null)
        {
            if (!rulesUpdate.OnlyRules)
            {
                var rulesUpdatePath = ApiPath
                    .AddPath(Endpoint.AccountingRulesUpdate)
                    .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

                // The full update object is sent here, Rules included, to the separate
                // rules-update endpoint.
                await Client.PutJson(rulesUpdatePath, rulesUpdate, settings: settings);
            }

            var rulesPath = ApiPath
                .AddPath(Endpoint.AccountingRules)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            // Rules go to the accounting-rules endpoint in batches of 100, not DefaultPageSize.
            await rulesUpdate.Rules.PaginateAsync(100, (p, h) => Client.PutJson(rulesPath, p, h, settings));
        }

        /// <summary>
        /// Purchase orders use a batch size of 20, so 45 orders passed here are handed to
        /// PaginateAsync with 20 as the batch size.
        /// </summary>
        public async Task Put(string organizationNumber, List<PurchaseOrderDTO.PurchaseOrder> purchaseOrders, JsonSerializerSettings settings = null)
        {
            if (purchaseOrders.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.PurchaseOrder)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await purchaseOrders.PaginateAsync(20, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Units of measure are written in batches of DefaultPageSize.
        /// </summary>
        public async Task Put(string organizationNumber, List<UomDTO.Uom> uoms, JsonSerializerSettings settings = null)
        {
            if (uoms.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Uom)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await uoms.PaginateAsync(DefaultPageSize, (p, h) => Client.PutJson(path, p, h, settings));
        }

        /// <summary>
        /// Both the organization number and the integration name come from the configuration object
        /// itself, so Organization and Integration must be set. The raw response is returned to the
        /// caller unread.
        /// </summary>
        public async Task<IFlurlResponse> Put(IntegrationConfigurationDTO.IntegrationConfiguration integrationConfig, JsonSerializerSettings settings = null)
        {
            var path = ApiPath
                .AddPath(Endpoint.IntegrationConfiguration)
                .AddParam(Endpoint.Param.OrganizationNumber, integrationConfig.Organization.OrganizationNumber)
                .AddParam("integration", integrationConfig.Integration.EnumMember());

            return await Client.PutJson(path, integrationConfig, settings: settings);
        }

        /// <summary>
        /// The three flags are sent as query parameters with defaults of false, false and true. The
        /// server's response body is deserialized and returned as the stored invoice.
        /// </summary>
        public async Task<Invoice> Put(string organizationNumber, Invoice invoice, Dictionary<string, string> headers = null, JsonSerializerSettings settings = null, bool? dontRunJobParts = false, bool? createRegistry = false, bool? extractAttachments = true)
        {
            var path = ApiPath
                .AddPath(Endpoint.Invoices)
                .AddParam("dontRunJobParts", dontRunJobParts)
                .AddParam("createRegistry", createRegistry)
                .AddParam("extractAttachments", extractAttachments)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            // Caller headers and serializer settings are passed straight through to this single
            // PUT.
            var result = await Client.PutJson(path, invoice, headers, settings);

            return await result.GetJsonAsync<Invoice>();
        }

        /// <summary>
        /// Uploads one file as multipart form data under the field name "file" and attaches it to
        /// the invoice identified by its internal number.
        /// </summary>
        public async Task<Attachment> Post(string organizationNumber, string internalInvoiceNumber, Stream data, string name, string mimeType, bool? runJobParts = true, bool? extractUrl = false)
        {
            // Only a null name is replaced. The replacement is a new GUID followed by the
            // extension MimeType.GetExtension gives for the MIME type; an empty name is kept as
            // is.
            name ??= $"{Guid.NewGuid()}{MimeType.GetExtension(mimeType)}";
            var path = ApiPath
                .AddPath(Endpoint.Attachments)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber)
                .AddParam("internalInvoiceNumber", internalInvoiceNumber)
                .AddParam("runJobParts", runJobParts)
                .AddParam("extractUrl", extractUrl);

            return await Client.PostFile<Attachment>(path, "file", data, name, mimeType);
        }

        /// <summary>
        /// An empty list sends nothing. Otherwise receipts are POSTed in batches of DefaultPageSize
        /// without custom serializer settings.
        /// </summary>
        public async Task Post(string organizationNumber, List<ReceiptDTO.InvoiceReceipt> receipts)
        {
            if (receipts.IsEmpty()) return;

            var path = ApiPath
                .AddPath(Endpoint.Invoices)
                .AddPath(Endpoint.Receipts)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await receipts.PaginateAsync(DefaultPageSize, (p, h) => Client.PostJson(path, p, h));
        }

        /// <summary>
        /// Posts a log entry to invoices / {internalInvoiceNumber} / logs / {translation}. The
        /// params array is serialized as the JSON body, so a call with no parameters posts an empty
        /// array.
        /// </summary>
        public async Task Post(string organizationNumber, string internalInvoiceNumber, string translation, params string[] parameters)
        {
            var path = ApiPath
                .AddPath(Endpoint.Invoices)
                .AddPath(internalInvoiceNumber)
                .AddPath(Endpoint.InvoiceLogs)
                .AddPath(translation)
                .AddParam(Endpoint.Param.OrganizationNumber, organizationNumber);

            await Client.PostJson(path, parameters);
        }

        /// <summary>
        /// Not async: the client's task is returned directly and awaited by the caller.
        /// </summary>
        public Task Post(Notification notification)
        {
            var path = ApiPath
                .AddPath(Endpoint.Notifications);

            return Client.PostJson(path, notification);
        }

        /// <summary>
        /// Derives the same token key as GetToken and deletes that token.
        /// </summary>
        public async Task Delete(string orgExternalId, Integration.IntegrationName integrationName)
        {
            var path = ApiPath
                .AddPath(Endpoint.Tokens)
                .AddPath(TokenUtil.GetTokenKeyword(orgExternalId, integrationName));

            await Client.Delete(path);
        }

        /// <summary>
        /// True when at least one configuration matches both the integration name and active:true,
        /// searched across all pages.
        /// </summary>
        public async Task<bool> HasActiveIntegrationConfiguration(string organizationNumber, Integration.IntegrationName integrationName)
        {
            var integrationConfigurations = await GetIntegrationConfigByOrganization(organizationNumber, $"integration:{integrationName.EnumMember()} AND active:true");
            return integrationConfigurations.Count != 0;
        }

        /// <summary>
        /// Shared pager for list reads. Each request sets the page and size parameters from the
        /// info supplied by the client. Content from every page is collected, and fetching
        /// continues while the current page's LastPage is false.
        /// </summary>
        private Task<List<T>> GetJsonFetchAll<T>(UrlPath path, Dictionary<string, string> headers = null)
        {
            return Client.GetJsonFetchAll<PageDTO.Page<T>, T>(path, page => !page.LastPage, (request, info) => request
                    .SetQueryParam(Endpoint.Param.Page, info.page)
                    .SetQueryParam(Endpoint.Param.Size, info.pageSize),
                page => page.Content, headers);
        }
    }
}
