using Elbetra.Shared.Integrations.Config;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.FeatureFlagDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Poller;
using Elbetra.Shared.Util.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ElbetraWorker;

/// <summary>
/// Schedules the active integrations of the organizations named in ORGANIZATION_NUMBERS.
/// </summary>
public class ExamplePoller(ILogger<IntegrationPollerJob> logger, ElbetraClient client, IConfiguration config) : IntegrationPollerJob(logger)
{
    /// <summary>
    /// This yields a single batch with an empty JobDataMap. No client is put in the job data, so
    /// GetElbetraClient takes the registered one.
    /// </summary>
    protected override async IAsyncEnumerable<(List<IntegrationConfiguration>, JobDataMap)> GetJobConfigs()
    {
        // The organization numbers become one comma-separated query value. An empty list gives an
        // empty string.
        var organizations = string.Join(",", config.GetConfList(new IntegrationAppConfig("ORGANIZATION_NUMBERS")));
        yield return (await client.GetIntegrationConfigByCustomer(organizations, "active:true"), new JobDataMap());
    }

    protected override Task<bool> IsElbetraConnectionEstablished() => client.IsConnectionEstablished();

    protected override Task<bool> IsIntegrationsEnabled() => client.IsFeatureEnabled(Feature.Integrations);
}
