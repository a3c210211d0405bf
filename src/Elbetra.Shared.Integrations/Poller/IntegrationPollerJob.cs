/*
 * Quartz job that, on each trigger, runs only when the subclass reports an established connection
 * and the integrations flag enabled, then walks the configuration batches the subclass streams,
 * works out which integration parts are due, and schedules one integration job per configuration
 * with its due parts. Results are collected and only warnings or failures are logged.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elbetra.Shared.Integrations.DTO;
using Elbetra.Shared.Integrations.DTO.Enums;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Util.Extensions;
using ExceptionExtensions = Elbetra.Shared.Util.Extensions.ExceptionExtensions;

namespace Elbetra.Shared.Integrations.Poller;

/// <summary>
/// Quartz will not start this job while a previous run of the same job is still executing.
/// </summary>
[DisallowConcurrentExecution]
public abstract class IntegrationPollerJob(
  ILogger<IntegrationPollerJob> logger
) : IJob
{
  protected abstract IAsyncEnumerable<
    (List<IntegrationConfiguration>, JobDataMap)
  > GetJobConfigs();

  protected abstract Task<bool> IsElbetraConnectionEstablished();

  protected abstract Task<bool> IsIntegrationsEnabled();

  public async Task Execute(IJobExecutionContext context)
  {
    if (await IsElbetraConnectionEstablished() is false)
    {
      logger.LogWarning("Elbetra connection is not established. Skipping integration poller job");
      return;
    }

    if (!await IsIntegrationsEnabled())
    {
      logger.LogInformation("Feature flag 'Integrations' is not enabled");
      return;
    }

    try
    {
      IScheduler scheduler = context.Scheduler;
      List<ScheduleJobResult> results = [];

      // Each batch's JobDataMap is passed to every configuration scheduled from that batch.
      await foreach (var (list, jobDataMap) in GetJobConfigs())
      foreach (var integrationConfigs in list)
      {
        Integration integration = Integration.Find(integrationConfigs.Integration);
        if (integration.Parts.Count == 0) continue;
        var partsToRun = GetPartsToRun(integration, integrationConfigs);
        // Configurations whose parts are all filtered out or not yet due are not scheduled.
        if (integration.Parts.Count >= 1 && partsToRun.IsEmpty()) continue;
        var scheduleIntegration = await scheduler.ScheduleIntegrationJob(integrationConfigs, partsToRun, jobDataMap);

        results.Add(scheduleIntegration);
      }
      // Any status other than AlreadyRunning or Failed is not logged.
      results.ForEach(result => { switch (result)
      {
        case { Status: ResponseStatus.AlreadyRunning }: logger.LogWarning(
            "Job with description '{JobDesc}' already running",
            result.Description
          ); break;
        case { Status: ResponseStatus.Failed }: logger.LogError(
            result.Exception,
            "Job with description '{JobDesc}' failed",
            result.Description
          ); break;
      }});
    }
    catch (Exception e)
    {
      // An exception from any configuration ends the loop, so configurations after it are not
      // scheduled and collected results are not logged.
      string error = await e.GetMessageSafe();
      logger.LogError(e, "An error occurred while executing the PollerJob: {ErrorMessage}", error);
    }
  }

  private static List<string> GetPartsToRun(
    Integration integration,
    IntegrationConfiguration ic
  )
  {
    List<string> partsToRun = [];

    // A part with a required feature is considered only if the organization has that feature
    // enabled.
    foreach (
      var part in integration.Parts.Where(
        part => part.RequiredFeature is null || ic.Organization.IsFeatureEnabled(part.RequiredFeature.Value)
      )
    )
    {
      // A part with no feedback entry leaves feedback null, which ShouldRun treats as due.
      ic.PartFeedbacks.TryGetValue(part.Key, out var feedback);
      if (ShouldRun(part.Interval, feedback)) partsToRun.Add(part.Key);
    }

    return partsToRun;
  }

  /// <summary>
  /// Example: with a 15-minute interval and a last success at 10:00 UTC, the part is due at 10:15
  /// or later.
  /// </summary>
  private static bool ShouldRun(int intervalInMinutes, JobFeedback? feedback)
  {
    if (feedback?.RunOverride is true) return true;
    if (
      feedback?.LastSuccessfulRun is null
      || feedback.Status == JobStatus.Error
    )
      return true;

    DateTimeOffset lastRun = feedback.LastSuccessfulRun.Value;

    return lastRun.AddMinutes(intervalInMinutes) <= DateTimeOffset.UtcNow;
  }
}
