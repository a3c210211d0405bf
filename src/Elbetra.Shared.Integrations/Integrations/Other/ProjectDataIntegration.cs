/*
 * Base class for jobs that push project manager data. Subclasses supply GetProjectData, and the
 * single ProjectData job part patches its result to the Elbetra client for the configuration's
 * organization.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;

namespace Elbetra.Shared.Integrations.Integrations.Other;

public abstract class ProjectDataIntegration<T>   : IntegrationJob<T> where T : class, IApi
{
    private readonly ElbetraClient _client;

    protected ProjectDataIntegration(ILogger<ProjectDataIntegration<T>> logger, T api, ElbetraClient client) : base(logger, api)
    {
        _client = client;
    }

    /// <summary>
    /// Receives the part's last successful run time, which may be null.
    /// </summary>
    protected abstract Task<List<ProjectManager>> GetProjectData(DateTimeOffset? lastSuccessfulRun);

    /// <summary>
    /// Uses the injected client whatever the job context.
    /// </summary>
    protected override ElbetraClient GetClient(IJobExecutionContext context) => _client;

    
    /// <summary>
    /// Sealed so that every subclass registers exactly this one part; nothing is awaited here, so a
    /// completed task is returned.
    /// </summary>
    protected sealed override Task AddJobParts(IntegrationConfiguration ic,
        Dictionary<string, Func<DateTimeOffset?, Task>> jobParts)
    {
        jobParts.Add(IntegrationPart.ProjectData.Key, async lastSuccessfulRun =>
        {
            List<ProjectManager> pms = await GetProjectData(lastSuccessfulRun);
            await Client.Patch(ic.Organization.OrganizationNumber, pms, null);
        });

        return Task.CompletedTask;

   }
   
}
