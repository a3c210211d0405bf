/*
 * Runs ErpIntegration jobs for the eAccounting entry against the in-memory EAccountingApi and
 * checks the HTTP traffic they send to the platform. Each test fills an ErpData with what the fake
 * ERP returns, starts a TestHost with that data and the API registered, and runs a configuration
 * with a list of parts. Platform calls go to the HTTP test double from TestHost.Http(). Canned
 * responses are set with ForCallsTo before the run, and Sent and Urls read the recorded bodies and
 * query strings afterwards. Assertions cover per-part feedback, per-resource PUTs, the side
 * effects of invoice import, and export paging.
 */
using Elbetra.Shared.Integrations;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CurrencyDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Microsoft.Extensions.DependencyInjection;

namespace Elbetra.Shared.Tests.Integrations;

public class ErpIntegrationTests
{
    /// <summary>
    /// ErpData is a singleton so the test can read what the API recorded after the run. The API is
    /// transient, so every resolution gets a new instance bound to that same data.
    /// </summary>
    private static Task<TestHost> Host(ErpData data) => TestHost.Start(s => s.AddSingleton(data).AddTransient<EAccountingApi>());

    /// <summary>
    /// Three parts run in one job, each with a different outcome. With Currencies null,
    /// GetCurrencies throws NotImplementedException, and that part is expected as SKIPPED rather
    /// than ERROR. Accounts succeed. Suppliers fail because the supplier PUT gets a 400, and that
    /// response body becomes the feedback message. All three feedbacks arrive in a single
    /// configuration PUT, so one part's failure doesn't stop the others.
    /// </summary>
    [Fact]
    public async Task Job_RunsTheTriggersParts_AndRecordsTheirFeedback()
    {
        using var http = TestHost.Http();
        // The token endpoint is keyed by organization external id plus integration name. The
        // access token it returns reaches ErpData through the API's Token setter.
        http.ForCallsTo("*/api/tokens/org-ext_EACCOUNTING").RespondWith("{\"keyword\":\"k\",\"accessToken\":\"erp-token\"}");
        http.ForCallsTo("*/api/suppliers*").RespondWith("bad supplier", 400);
        var data = new ErpData
        {
            Currencies = null,
            Accounts = [new Account { ExternalId = "a1", Number = "1930", Name = "Bank" }],
            Suppliers = [new Supplier { ExternalId = "s1", Number = "1", Name = "Supplier" }],
        };
        await using var host = await Host(data);

        await host.Run(TestHost.Config(IntegrationName.Eaccounting), IntegrationPart.ImportCurrencies, IntegrationPart.ImportAccounts, IntegrationPart.ImportSuppliers);

        Assert.Equal("erp-token", data.Token!.AccessToken);
        // No dimension part was requested, so no dimension-type call may appear.
        Assert.Empty(http.Urls("/api/dimensiontypes"));
        var config = Assert.Single(http.Sent(HttpMethod.Put, "/api/integrationconfigurations"));
        var feedback = config["partFeedbacks"]!;
        Assert.Equal("SKIPPED", (string?)feedback["IMPORT_CURRENCIES"]!["status"]);
        Assert.Equal("SUCCESS", (string?)feedback["IMPORT_ACCOUNTS"]!["status"]);
        Assert.NotNull((DateTimeOffset?)feedback["IMPORT_ACCOUNTS"]!["lastSuccessfulRun"]);
        Assert.Equal("ERROR", (string?)feedback["IMPORT_SUPPLIERS"]!["status"]);
        Assert.Equal("bad supplier", (string?)feedback["IMPORT_SUPPLIERS"]!["message"]);
        Assert.NotNull((DateTimeOffset?)config["lastRunDate"]);
        Assert.Contains("integration=EACCOUNTING", http.Urls("/api/integrationconfigurations").Single().Query);
    }

    /// <summary>
    /// All five import parts run in one job, and each resource kind is PUT to its own endpoint.
    /// Dimension values go under their type's path (DEP), and a single rules header PUT lists d1
    /// and d2. Two rules bodies follow in the order r1 then r2. Because only one header is sent,
    /// the account rules marked OnlyRules skip the header step.
    /// </summary>
    [Fact]
    public async Task MasterData_IsPutPerResource()
    {
        using var http = TestHost.Http();
        var dep = new DimensionType { ExternalId = "DEP" };
        var data = new ErpData
        {
            DimensionTypes = [dep],
            DimensionValues = [new DimensionValue { ExternalId = "d1", Type = dep }, new DimensionValue { ExternalId = "d2", Type = dep }],
            DimensionRules = [new ErpRulesUpdate { RegisterExternalId = "DEP", Rules = [new AccountingRule { ExternalId = "r1" }] }],
            Currencies = [new Currency { Code = "SEK" }],
            Rates =
            [
                new ExchangeRate { FromCurrency = "SEK", ToCurrency = "EUR", Date = DateTime.Now.AddDays(-1) },
                new ExchangeRate { FromCurrency = "SEK", ToCurrency = "USD", Date = DateTime.Now.AddMonths(-2) },
                new ExchangeRate { FromCurrency = "NOK", ToCurrency = "EUR", Date = DateTime.Now },
            ],
            Accounts = [new Account { ExternalId = "a1", Number = "1930", Name = "Bank" }, new Account { ExternalId = "a2", Number = "1940" }],
            AccountRules = new ErpRulesUpdate { OnlyRules = true, Rules = [new AccountingRule { ExternalId = "r2" }] },
            Suppliers = [new Supplier { ExternalId = "s1", Number = "1", Name = "Supplier" }, new Supplier { ExternalId = "s2", Name = "No number" }],
            Projects = [new Project { ExternalId = "p1" }],
            Tasks = [new ProjectTask { ExternalId = "t1", Project = new Project { ExternalId = "p1" } }, new ProjectTask { ExternalId = "t2", Project = new Project { ExternalId = "p1" } }],
        };
        await using var host = await Host(data);

        await host.Run(TestHost.Config(IntegrationName.Eaccounting, IntegrationFeature.Project, IntegrationFeature.ProjectTask),
            IntegrationPart.ImportDimensions, IntegrationPart.ImportCurrencies, IntegrationPart.ImportAccounts, IntegrationPart.ImportSuppliers, IntegrationPart.ImportProjects);

        Assert.Equal("DEP", (string?)http.Sent(HttpMethod.Put, "/api/dimensiontypes").Single()[0]!["externalId"]);
        Assert.Equal(2, http.Sent(HttpMethod.Put, "/api/dimensiontypes/DEP/dimensionvalues").Single().Count());
        var header = http.Sent(HttpMethod.Put, "/api/accountingrules/erp").Single();
        Assert.Equal(["d1", "d2"], header["values"]!.Values<string>());
        Assert.Equal(["r1", "r2"], http.Sent(HttpMethod.Put, "/api/accountingrules/erp/rules").Select(b => (string?)b[0]!["externalId"]));
        var rates = http.Sent(HttpMethod.Put, "/api/currencies").Single()[0]!["exchangeRates"]!;
        Assert.Equal("EUR", (string?)rates.Single()["toCurrency"]);
        Assert.Equal("a1", (string?)http.Sent(HttpMethod.Put, "/api/accounts").Single().Single()["externalId"]);
        Assert.Equal("s1", (string?)http.Sent(HttpMethod.Put, "/api/suppliers").Single().Single()["externalId"]);
        Assert.Equal("p1", (string?)http.Sent(HttpMethod.Put, "/api/projects").Single().Single()["externalId"]);
        Assert.Equal(2, http.Sent(HttpMethod.Put, "/api/projects/p1/tasks").Single().Count());
    }

    /// <summary>
    /// The invoice is PUT with attachment extraction off, and the internalInvoiceNumber from the
    /// response then keys the attachment upload, the invoice log path, and the void. att2 has a
    /// null File, so only att1 is uploaded and then deleted in the ERP.
    /// </summary>
    [Fact]
    public async Task InvoiceImport_PutsUploadsLogsAndVoidsEachInvoice()
    {
        using var http = TestHost.Http();
        // Every invoice PUT returns this number. It reappears in the upload query, the log path,
        // and data.Voided.
        http.ForCallsTo("*/api/invoices").RespondWith("{\"internalInvoiceNumber\":\"IIN-1\"}");
        http.ForCallsTo("*/api/attachments").RespondWith("{\"id\":\"A1\"}");
        var invoice = new Invoice { ExternalId = "inv1" };
        invoice.AttachmentsMeta.Add(new AttachmentMetaData { Id = "att1" });
        invoice.AttachmentsMeta.Add(new AttachmentMetaData { Id = "att2" });
        var data = new ErpData
        {
            Invoices = [invoice],
            Attachments =
            {
                ["att1"] = new AttachmentStreamMetaData { Id = "att1", MimeType = "application/pdf", File = new MemoryStream([1, 2]) },
                ["att2"] = new AttachmentStreamMetaData { Id = "att2", MimeType = "application/pdf", File = null! },
            },
        };
        await using var host = await Host(data);

        await host.Run(TestHost.Config(IntegrationName.Eaccounting, IntegrationFeature.ImportInvoice), IntegrationPart.ImportInvoices);

        Assert.Equal("inv1", (string?)http.Sent(HttpMethod.Put, "/api/invoices").Single()["externalId"]);
        Assert.Contains("extractAttachments=False", http.Urls("/api/invoices").Single().Query);
        var upload = http.Urls("/api/attachments").Single().Query;
        Assert.Contains("internalInvoiceNumber=IIN-1", upload);
        Assert.Contains("extractUrl=True", upload);
        // att1 has no Name, yet its multipart file part is expected to end in .pdf, matching its
        // mime type.
        var file = ((Flurl.Http.Content.CapturedMultipartContent)http.CallLog.Single(c => c.Request.Url.Path.EndsWith("attachments")).HttpRequestMessage.Content!).Parts.Single();
        Assert.EndsWith(".pdf", file.Headers.ContentDisposition!.FileName);
        Assert.Equal(["2", "invoiceField.attachments"], http.Sent(HttpMethod.Post, "/api/invoices/IIN-1/invoicelogs/CHANGED_SET_ADDED").Single().Values<string>());
        Assert.Equal(["IIN-1"], data.Voided);
        Assert.Equal(["att1"], data.Deleted);
    }

    /// <summary>
    /// Export requests pages from GET /api/invoices filtered on READY_DEF_REG until a page reports
    /// lastPage, so two requests are made and the second asks for page=2. e1 has no prel booking
    /// date and goes through PostDefinitiveInvoices ("def"). e2 has erpPrelBookingDate and goes
    /// through PostPrelToDefInvoices ("prel-to-def"). Both receipts come in the first receipts
    /// body, and paid1 from CheckPaidStatus comes in the second.
    /// </summary>
    [Fact]
    public async Task Export_PagesReadyInvoicesToTheApi_AndPaidStatusPostsReceipts()
    {
        using var http = TestHost.Http();
        // Chained RespondWith calls queue their responses in order: the first page, then the last
        // page.
        http.ForCallsTo("*/api/invoices").WithVerb(HttpMethod.Get)
            .RespondWith("{\"lastPage\":false,\"content\":[{\"externalId\":\"e1\"}]}")
            .RespondWith("{\"lastPage\":true,\"content\":[{\"externalId\":\"e2\",\"erpPrelBookingDate\":\"2024-01-02\"}]}");
        var data = new ErpData { Paid = [new InvoiceReceipt { InvoiceId = "paid1" }] };
        await using var host = await Host(data);
        var config = TestHost.Config(IntegrationName.Eaccounting);
        // Organization settings are cleared for this run, and the export is still expected to
        // proceed.
        config.Organization.Settings = null;

        await host.Run(config, IntegrationPart.ExportDefInvoices, IntegrationPart.CheckPaidStatus);

        var pages = http.Urls("/api/invoices");
        Assert.Equal(2, pages.Count);
        Assert.All(pages, u => Assert.Contains("status%3AREADY_DEF_REG", u.Query));
        Assert.Contains("page=2", pages[1].Query);
        var receipts = http.Sent(HttpMethod.Post, "/api/invoices/receipts");
        Assert.Equal(["e1:def", "e2:prel-to-def"], receipts[0].Select(r => $"{r["invoiceId"]}:{r["voucher"]}"));
        Assert.Equal("paid1", (string?)receipts[1].Single()["invoiceId"]);
    }
}
