/*
 * Test host that wires the integration library into a DI container and a private Quartz scheduler,
 * runs one integration job and waits for it to finish. Start builds an in-memory configuration,
 * registers the platform client with TestTokenCache and the Quartz services, then adds the host as
 * a job listener. Run registers a completion for the job key before it schedules and starts the
 * scheduler, and JobWasExecuted later completes that entry in the shared done dictionary. Http()
 * intercepts every IAM call with a token answer, and CallLogExtensions filters the calls the test
 * intercepted.
 */
using Elbetra.Shared.Integrations;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Tests.Util;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Client.OAuth2;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using Flurl.Http.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace Elbetra.Shared.Tests.Integrations;

/// <summary>
/// Starts with an expired token, so every new platform client asks the issuer for a fresh one.
/// </summary>
public class TestTokenCache : IOAuth2PersistantCache
{
    /// <summary>
    /// Static, so it collects tokens from every host and test in the process.
    /// </summary>
    public static List<OAuth2Token> Saved { get; } = [];

    /// <summary>
    /// The identifier is ignored, and each call builds a new token object that expired a minute
    /// ago.
    /// </summary>
    public Task<OAuth2Token?> GetFromCache(string identifier) =>
        Task.FromResult<OAuth2Token?>(new OAuth2Token { AccessToken = Jwt.Create(DateTimeOffset.UtcNow.AddMinutes(-1)) });

    public Task SaveToCache(string identifier, OAuth2Token token)
    {
        // Saves can arrive from Quartz worker threads, and List<T> is not thread-safe, so adds are
        // serialised on the list itself.
        lock (Saved) Saved.Add(token);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Wires the library the way a worker service does, with a RAM scheduler of its own.
/// </summary>
public sealed class TestHost : IJobListener, IAsyncDisposable
{
    public const string Platform = "https://platform.test";
    /// <summary>
    /// Maps a job key string or a trigger name to the source its waiter awaits; registering the
    /// same key again replaces the earlier entry.
    /// </summary>
    private readonly Dictionary<string, TaskCompletionSource> done = [];

    public required ServiceProvider Provider { get; init; }
    public required IScheduler Scheduler { get; init; }
    /// <summary>
    /// Quartz identifies listeners by this name in the listener manager.
    /// </summary>
    public string Name => "completion";

    public static HttpTest Http()
    {
        var http = new HttpTest();
        // Any URL under the issuer host, including the configured token endpoint, gets a token
        // JSON whose access token has subject "platform".
        http.ForCallsTo("https://iam.test/*").RespondWith(() => new Flurl.Http.Content.CapturedStringContent(Jwt.Token("platform")));
        return http;
    }

    public static async Task<TestHost> Start(Action<IServiceCollection>? register = null, Action<IServiceCollectionQuartzConfigurator, IConfiguration>? quartz = null)
    {
        // A fresh instanceName per host makes the scheduler factory hand out a new scheduler
        // instead of one a previous test registered under the same name.
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["INVOICE_API"] = Platform,
            ["IAM_TOKEN_ISSUER"] = "https://iam.test/token",
            ["iam-client-id"] = "id",
            ["iam-client-secret"] = "secret",
            ["IAM_AUDIENCE"] = "aud",
            ["POLLER_INTERVAL_DAYS"] = "0",
            ["POLLER_INTERVAL_HOURS"] = "1",
            ["POLLER_INTERVAL_MINUTES"] = "0",
            ["POLLER_INTERVAL_SECONDS"] = "0",
            ["QUARTZ:quartz.scheduler.instanceName"] = Guid.NewGuid().ToString(),
        }).Build();

        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(config);
        services.AddLogging();
        services.AddApiElbetraClient<TestTokenCache>();
        services.AddDefaultQuartzService(config);
        services.AddQuartz(q => quartz?.Invoke(q, config));
        // Test registrations are added after the library's, so a plain single-service resolve
        // returns the test's version.
        register?.Invoke(services);

        var provider = services.BuildServiceProvider();
        // The scheduler is created but not started; Run starts it once a job is scheduled.
        var host = new TestHost { Provider = provider, Scheduler = await provider.GetRequiredService<ISchedulerFactory>().GetScheduler() };
        // Added with no matcher, the listener hears every job this scheduler runs.
        host.Scheduler.ListenerManager.AddJobListener(host);
        return host;
    }

    /// <summary>
    /// The GUID in the organization name keeps each job key distinct across tests that share a
    /// process.
    /// </summary>
    public static IntegrationConfiguration Config(IntegrationName integration, params IntegrationFeature[] features) => new()
    {
        Integration = integration,
        Organization = new Organization
        {
            Name = "Acme " + Guid.NewGuid(),
            OrganizationNumber = "556000",
            ExternalId = "org-ext",
            Settings = new GeneralSettings { Erp = "EACCOUNTING", IntegrationFeatures = [.. features] },
        },
    };

    /// <summary>
    /// Schedules the integration as the poller does and waits until the job has run.
    /// </summary>
    public async Task Run(IntegrationConfiguration config, params IntegrationPart[] parts)
    {
        // Quartz renders a JobKey as group.name, so the entry's key is the integration's
        // EnumMember text, a dot, then the organization name.
        var key = JobKey.Create(config.Organization.Name, config.Integration.EnumMember());
        // Registered before scheduling so a job that finishes at once still finds its entry.
        var completion = Completion(key.ToString());
        // Parts are reduced to a set of keys, so a part passed twice counts once.
        var result = await Scheduler.ScheduleIntegrationJob(config, parts.Select(p => p.Key).ToHashSet());
        Assert.Equal(Elbetra.Shared.Integrations.DTO.Enums.ResponseStatus.Success, result.Status);
        await Scheduler.Start();
        // Throws TimeoutException after 20 seconds, or rethrows the job's exception when
        // JobWasExecuted set one.
        await completion.WaitAsync(TimeSpan.FromSeconds(20));
    }

    /// <summary>
    /// Completes when the job of that key, or of a trigger of that name, has run.
    /// </summary>
    public Task Completion(string key)
    {
        // Continuations run asynchronously so the awaiting test does not resume on the Quartz
        // thread while it holds this lock.
        lock (done) return (done[key] = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)).Task;
    }

    public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;

    public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException? jobException, CancellationToken cancellationToken = default)
    {
        lock (done)
        {
            // The full job key is tried first, then the trigger's name, so a test can wait on
            // either.
            if (done.TryGetValue(context.JobDetail.Key.ToString(), out var tcs) || done.TryGetValue(context.Trigger.Key.Name, out tcs))
            {
                // The Try variants leave an already completed source untouched when the same job
                // runs again.
                if (jobException is null) tcs.TrySetResult();
                else tcs.TrySetException(jobException);
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The provider is kept: Quartz logs through the first provider's logger factory for good.
    /// </summary>
    public async ValueTask DisposeAsync() => await Scheduler.Shutdown(true);
}

/// <summary>
/// Queries over the calls a Flurl HttpTest has captured.
/// </summary>
public static class CallLogExtensions
{
    /// <summary>
    /// The JSON bodies sent with the verb to paths that end as given, in order.
    /// </summary>
    public static List<Newtonsoft.Json.Linq.JToken> Sent(this HttpTest http, HttpMethod verb, string pathEnd) => http.CallLog
        .Where(c => c.HttpRequestMessage.Method == verb && c.HttpRequestMessage.RequestUri!.AbsolutePath.EndsWith(pathEnd))
        .Select(c => Newtonsoft.Json.Linq.JToken.Parse(c.RequestBody))
        .ToList();

    /// <summary>
    /// Returns the request URLs whose path ends as given, for any verb, in call order.
    /// </summary>
    public static List<Uri> Urls(this HttpTest http, string pathEnd) => http.CallLog
        .Select(c => c.HttpRequestMessage.RequestUri!)
        .Where(u => u.AbsolutePath.EndsWith(pathEnd))
        .ToList();
}
