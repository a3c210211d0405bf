/*
 * Covers how the poller schedules integrations, plus the remaining job kinds. TestPoller replaces
 * the poller's data sources with a PollerState. RecordingTriggerListener vetoes every integration
 * job and stores the part keys chosen per group, so nothing actually runs. Poll starts a host with
 * the poller, waits for its trigger to complete, then polls briefly until the expected number of
 * groups is recorded. Further tests run project-data and invoice-history jobs against HTTP fakes,
 * resolve an API through IntegrationUtil.GetApi, and check that an OAuth2 client stores refreshed
 * tokens on the platform.
 */
using Elbetra.Shared.Integrations;
using Elbetra.Shared.Integrations.DTO.Enums;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AttachmentDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.FeatureFlagDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;
using Elbetra.Shared.Integrations.Poller;
using Elbetra.Shared.Integrations.Utils;
using Elbetra.Shared.Util.Http;
using Elbetra.Shared.Util.Http.Client.OAuth2;
using Flurl.Http.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Quartz;

namespace Elbetra.Shared.Tests.Integrations;

/// <summary>
/// Shared by TestPoller, which reads the flags and configs, and by the listener, which fills
/// Scheduled. The assertions show the groups are integration names.
/// </summary>
public class PollerState
{
    public bool Connected = true;
    public bool Enabled = true;
    public List<IntegrationConfiguration> Configs = [];
    /// <summary>
    /// Written from scheduler threads, hence the lock in VetoJobExecution.
    /// </summary>
    public Dictionary<string, IList<string>> Scheduled = [];
}

public class TestPoller(ILogger<IntegrationPollerJob> logger, PollerState state) : IntegrationPollerJob(logger)
{
    /// <summary>
    /// Yields one batch holding all configs with an empty job data map. Task.Yield forces the rest
    /// of the method to continue asynchronously.
    /// </summary>
    protected override async IAsyncEnumerable<(List<IntegrationConfiguration>, JobDataMap)> GetJobConfigs()
    {
        await Task.Yield();
        yield return (state.Configs, new JobDataMap());
    }

    protected override Task<bool> IsElbetraConnectionEstablished() => Task.FromResult(state.Connected);
    protected override Task<bool> IsIntegrationsEnabled() => Task.FromResult(state.Enabled);
}

/// <summary>
/// Records the parts of each integration job the poller schedules, and keeps the job from running.
/// </summary>
public class RecordingTriggerListener(PollerState state) : ITriggerListener
{
    public string Name => "recorder";
    public Task TriggerFired(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task TriggerMisfired(ITrigger trigger, CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task TriggerComplete(ITrigger trigger, IJobExecutionContext context, SchedulerInstruction triggerInstructionCode, CancellationToken cancellationToken = default) => Task.CompletedTask;

    public Task<bool> VetoJobExecution(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken = default)
    {
        // The poller's own trigger must run, or nothing would be scheduled. Every other trigger
        // belongs to an integration job, so it is recorded and then vetoed.
        if (trigger.Key.Name == "Poller") return Task.FromResult(false);
        // A later schedule for the same group overwrites the earlier entry.
        lock (state.Scheduled) state.Scheduled[context.JobDetail.Key.Group!] = context.GetJobPartKeys()!;
        return Task.FromResult(true);
    }
}

public class JobTests
{
    private static JobFeedback Feedback(JobStatus status, DateTimeOffset? lastRun, bool runOverride = false) =>
        new() { Status = status, LastSuccessfulRun = lastRun, RunOverride = runOverride };

    /// <summary>
    /// Each call builds a fresh host, so consecutive polls in one test share no scheduler state.
    /// The completion task is taken before Start, so it already exists when the poller trigger can
    /// fire.
    /// </summary>
    private static async Task<PollerState> Poll(PollerState state, int expectedJobs)
    {
        await using var host = await TestHost.Start(s => s.AddSingleton(state).AddSingleton(new ErpData()).AddTransient<EAccountingApi>(), (q, config) => q.AddIntegrationPollerJob<TestPoller>(config));
        host.Scheduler.ListenerManager.AddTriggerListener(new RecordingTriggerListener(state));
        var polled = host.Completion("Poller");
        await host.Scheduler.Start();
        // Throws TimeoutException if the poller hasn't completed within 20 seconds.
        await polled.WaitAsync(TimeSpan.FromSeconds(20));
        // Recording can lag the poller's completion, so this waits at most 100 × 50 ms = 5 s for
        // the expected count. With an expected count of 0, it returns at once.
        for (var i = 0; i < 100 && state.Scheduled.Count < expectedJobs; i++) await Task.Delay(50);
        return state;
    }

    /// <summary>
    /// Only due parts are expected, in this order: IMPORT_SUPPLIERS succeeded an hour ago,
    /// IMPORT_DIMENSIONS last ended in error, and CHECK_PAID_STATUS has RunOverride set. Parts that
    /// just succeeded are left out. Severa gets no job, and nothing is scheduled when either the
    /// connection check or the enabled check is false.
    /// </summary>
    [Fact]
    public async Task Poller_SchedulesDueParts()
    {
        var erp = TestHost.Config(IntegrationName.Eaccounting);
        erp.PartFeedbacks["IMPORT_ACCOUNTS"] = Feedback(JobStatus.Success, DateTimeOffset.UtcNow);
        erp.PartFeedbacks["IMPORT_SUPPLIERS"] = Feedback(JobStatus.Success, DateTimeOffset.UtcNow.AddHours(-1));
        erp.PartFeedbacks["IMPORT_DIMENSIONS"] = Feedback(JobStatus.Error, DateTimeOffset.UtcNow);
        erp.PartFeedbacks["CHECK_PAID_STATUS"] = Feedback(JobStatus.Success, DateTimeOffset.UtcNow, runOverride: true);
        foreach (var key in new[] { "IMPORT_CURRENCIES", "IMPORT_INVOICES", "EXPORT_DEF_INVOICES" })
            erp.PartFeedbacks[key] = Feedback(JobStatus.Success, DateTimeOffset.UtcNow);
        var severa = TestHost.Config(IntegrationName.Severa);

        var state = await Poll(new PollerState { Configs = [erp, severa] }, 1);

        Assert.Equal(["IMPORT_SUPPLIERS", "IMPORT_DIMENSIONS", "CHECK_PAID_STATUS"], state.Scheduled["EACCOUNTING"]);
        Assert.False(state.Scheduled.ContainsKey("SEVERA"));
        Assert.Empty((await Poll(new PollerState { Connected = false, Configs = [erp] }, 0)).Scheduled);
        Assert.Empty((await Poll(new PollerState { Enabled = false, Configs = [erp] }, 0)).Scheduled);
    }

    /// <summary>
    /// The second call passes no part list and still gets AlreadyRunning, because the first call's
    /// job is already scheduled.
    /// </summary>
    [Fact]
    public async Task ScheduleIntegrationJob_GivesAlreadyRunningForAScheduledJob()
    {
        await using var host = await TestHost.Start();
        var config = TestHost.Config(IntegrationName.Eaccounting);

        Assert.Equal(ResponseStatus.Success, (await host.Scheduler.ScheduleIntegrationJob(config, ["IMPORT_ACCOUNTS"])).Status);
        Assert.Equal(ResponseStatus.AlreadyRunning, (await host.Scheduler.ScheduleIntegrationJob(config)).Status);
    }

    [Fact]
    public async Task ProjectData_PatchesProjectManagers()
    {
        using var http = TestHost.Http();
        var data = new ErpData { Managers = [new ProjectManager { ProjectCode = "P1", UserEmail = "pm@test" }] };
        await using var host = await TestHost.Start(s => s.AddSingleton(data).AddTransient<SeveraApi>());

        await host.Run(TestHost.Config(IntegrationName.Severa), IntegrationPart.ProjectData);

        // The manager list is PATCHed as an array, and the part's feedback is saved as SUCCESS.
        Assert.Equal("pm@test", (string?)http.Sent(HttpMethod.Patch, "/api/projects/projectmanager").Single()[0]!["userEmail"]);
        Assert.Equal("SUCCESS", (string?)http.Sent(HttpMethod.Put, "/api/integrationconfigurations").Single()["partFeedbacks"]!["PROJECT_DATA"]!["status"]);
    }

    /// <summary>
    /// Activates the config, names MEDIUS_APA as the history source, and sets createRegistry, which
    /// is expected on every invoice PUT as a query flag.
    /// </summary>
    private static IntegrationConfiguration HistoryConfig()
    {
        var config = TestHost.Config(IntegrationName.InvoiceHistoryImport);
        config.Active = true;
        config.Properties["historyIntegration"] = "MEDIUS_APA";
        config.Properties["createRegistry"] = true;
        return config;
    }

    /// <summary>
    /// Builds a one-page listing of the organization's ERP configuration. Its IMPORT_ACCOUNTS
    /// status follows the argument, while the other three register parts always read SUCCESS.
    /// </summary>
    private static string ErpConfigs(JobStatus accounts) => JsonConvert.SerializeObject(new
    {
        lastPage = true,
        content = new[]
        {
            new
            {
                integration = "EACCOUNTING",
                partFeedbacks = new Dictionary<string, object>
                {
                    ["IMPORT_ACCOUNTS"] = new { status = accounts == JobStatus.Success ? "SUCCESS" : "ERROR" },
                    ["IMPORT_SUPPLIERS"] = new { status = "SUCCESS" },
                    ["IMPORT_CURRENCIES"] = new { status = "SUCCESS" },
                    ["IMPORT_DIMENSIONS"] = new { status = "SUCCESS" },
                },
            },
        },
    });

    /// <summary>
    /// Three runs share one ErpData. In the first, the ERP accounts import shows an error, so no
    /// invoice is sent and the config stays active. In the second, h1 is imported and its
    /// attachment uploaded under H-1, h2 gets a 409 and is skipped without failing the part, and
    /// the config is saved inactive with SUCCESS. In the third, after h3 is added, no invoice is
    /// sent and the part reports ERROR.
    /// </summary>
    [Fact]
    public async Task InvoiceHistory_WaitsForRegisters_ThenImportsSkipsConflictsAndDeactivates()
    {
        var first = new Invoice { ExternalId = "h1", IncomingId = "i1" };
        first.AttachmentsMeta.Add(new AttachmentMetaData { Id = "m1" });
        var data = new ErpData
        {
            Invoices = [first, new Invoice { ExternalId = "h2", IncomingId = "i2" }],
            Attachments = { ["m1"] = new AttachmentStreamMetaData { Id = "m1", Name = "h1.pdf", MimeType = "application/pdf", File = new MemoryStream([1]) } },
        };
        Task<TestHost> Host() => TestHost.Start(s => s.AddSingleton(data).AddTransient<InvoiceHistoryApiAdapter>());

        using (var http = TestHost.Http())
        {
            await using var host = await Host();
            http.ForCallsTo("*/api/integrationconfigurations/organizations*").RespondWith(ErpConfigs(JobStatus.Error));
            await host.Run(HistoryConfig(), IntegrationPart.ImportInvoiceHistory);
            Assert.Empty(http.Urls("/api/invoices"));
            Assert.True((bool?)http.Sent(HttpMethod.Put, "/api/integrationconfigurations").Single()["active"]);
        }

        using (var http = TestHost.Http())
        {
            await using var host = await Host();
            http.ForCallsTo("*/api/integrationconfigurations/organizations*").RespondWith(ErpConfigs(JobStatus.Success));
            // Queued responses: the first PUT gets H-1 and the second gets a 409 conflict.
            http.ForCallsTo("*/api/invoices*").WithVerb(HttpMethod.Put)
                .RespondWith("{\"internalInvoiceNumber\":\"H-1\"}").RespondWith("exists", 409);
            http.ForCallsTo("*/api/attachments*").RespondWith("{}");
            await host.Run(HistoryConfig(), IntegrationPart.ImportInvoiceHistory);

            Assert.Equal(2, http.Urls("/api/invoices").Count);
            Assert.All(http.Urls("/api/invoices"), u => Assert.Contains("createRegistry=True", u.Query));
            Assert.Contains("internalInvoiceNumber=H-1", http.Urls("/api/attachments").Single().Query);
            var saved = http.Sent(HttpMethod.Put, "/api/integrationconfigurations").Single();
            Assert.False((bool?)saved["active"]);
            Assert.Equal("SUCCESS", (string?)saved["partFeedbacks"]!["IMPORT_INVOICE_HISTORY"]!["status"]);
        }

        data.Invoices.Add(new Invoice { ExternalId = "h3" });
        using (var http = TestHost.Http())
        {
            await using var host = await Host();
            http.ForCallsTo("*/api/integrationconfigurations/organizations*").RespondWith(ErpConfigs(JobStatus.Success));
            await host.Run(HistoryConfig(), IntegrationPart.ImportInvoiceHistory);
            Assert.Empty(http.Urls("/api/invoices"));
            Assert.Equal("ERROR", (string?)http.Sent(HttpMethod.Put, "/api/integrationconfigurations").Single()["partFeedbacks"]!["IMPORT_INVOICE_HISTORY"]!["status"]);
        }
    }

    /// <summary>
    /// GetApi is expected to make three calls in turn. First it gets a platform token from the IAM
    /// endpoint, with the client id and secret as basic auth and the audience in the body. Next it
    /// fetches the ERP token with that bearer. Last it loads the EACCOUNTING configuration by
    /// query. The result is an EAccountingApi with both its token and its config set.
    /// </summary>
    [Fact]
    public async Task GetApi_SetsTokenAndConfiguration_ThroughAPlatformClientWithAnIssuedToken()
    {
        using var http = TestHost.Http();
        http.ForCallsTo("*/api/tokens/*").RespondWith("{\"accessToken\":\"erp-token\"}");
        http.ForCallsTo("*/api/integrationconfigurations/organizations*").RespondWith("{\"lastPage\":true,\"content\":[{\"integration\":\"EACCOUNTING\"}]}");
        var data = new ErpData();
        await using var host = await TestHost.Start(s => s.AddSingleton(data));
        var client = host.Provider.GetRequiredService<ElbetraClient>();
        var org = TestHost.Config(IntegrationName.Eaccounting).Organization;

        var api = await IntegrationUtil.GetApi<IErpApi>(Integration.EAccounting, client, host.Provider, org);

        Assert.IsType<EAccountingApi>(api);
        Assert.Equal("erp-token", data.Token!.AccessToken);
        Assert.Equal(IntegrationName.Eaccounting, api.IntegrationConfig.Integration);
        http.ShouldHaveCalled("https://iam.test/token").WithBasicAuth("id", "secret").WithRequestBody("*audience=aud*");
        // The issued token is read back from the test token cache, so the bearer check uses the
        // exact value that was handed out.
        var issued = TestTokenCache.Saved.Last().AccessToken;
        http.ShouldHaveCalled($"{TestHost.Platform}/api/tokens/org-ext_EACCOUNTING").WithOAuthBearerToken(issued);
        Assert.Contains("query=integration%3AEACCOUNTING", http.Urls("/api/integrationconfigurations/organizations").Single().Query);
    }

    /// <summary>
    /// One call through a client built with WithPersistOnTokenRefreshed makes it fetch a token from
    /// the ERP issuer. The new token is then PUT to the platform with its refresh token, under a
    /// keyword ending in the integration name.
    /// </summary>
    [Fact]
    public async Task WithPersistOnTokenRefreshed_PutsTheRefreshedToken()
    {
        using var http = TestHost.Http();
        http.ForCallsTo("https://erp.test/token").RespondWith(Util.Jwt.Token("erp"));
        await using var host = await TestHost.Start();
        var erpClient = OAuth2ClientBuilder.Create()
            .WithServerUrl("https://erp.test/api")
            .WithIssuerUrl("https://erp.test/token")
            .WithClientId("c").WithClientSecret("s")
            .WithGrantType(GrantType.ClientCredentials)
            .WithIdentifier("org-" + Guid.NewGuid(), IntegrationName.Fortnox)
            .WithPersistOnTokenRefreshed(host.Provider.GetRequiredService<ElbetraClient>())
            .Build();

        await erpClient.GetText(UrlPath.Create("ping"));

        var token = http.Sent(HttpMethod.Put, "/api/tokens").Single();
        Assert.EndsWith("_FORTNOX", (string?)token["keyword"]);
        Assert.Equal("refresh-erp", (string?)token["refreshToken"]);
    }
}
