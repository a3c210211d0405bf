/*
 * Connects integration jobs to Quartz. ScheduleIntegrationJob builds a one-off job for an
 * IntegrationConfiguration, keyed by organization name within a group named after the integration,
 * and puts the configuration, the job-part list and any extra data in its JobDataMap. While a job
 * runs, the context accessors read those entries back through the same key constants, so writers
 * and readers must use the same keys. The remaining helpers register the Quartz hosted service
 * from configuration and add a repeating poller job whose interval comes from four config values.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Elbetra.Shared.Integrations.Config;
using Elbetra.Shared.Integrations.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Poller;
using Elbetra.Shared.Util.Config;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations.Extensions;

public static class QuartzExtensions
{
    /// <summary>
    /// These keys link the data written when scheduling to the accessors that read it;
    /// ElbetraClientKey is only read in this class, so that entry exists only if it is supplied
    /// from outside, for example through extraJobData.
    /// </summary>
    private const string IntegrationConfigKey = "IntegrationConfiguration";
    private const string JobPartsKey = "JobParts";
    private const string ElbetraClientKey = "ElbetraClient";

    public static async Task<ScheduleJobResult> ScheduleIntegrationJob(
        this IScheduler scheduler,
        IntegrationConfiguration integrationConfig,
        IEnumerable<string>? jobParts = null,
        JobDataMap? extraJobData = null)
    {
        // Computed before the try so both the success and failure results can carry it; if this
        // call throws, the exception escapes instead of becoming a Failed result.
        var jobDesc = integrationConfig.GetDescription();

        try
        {
            var integration = Integration.Find(integrationConfig.Integration);

            // Organization name plus the integration, as rendered by EnumMember(), make the job
            // identity, so a second request for the same pair meets an existing key.
            var jobName = integrationConfig.Organization.Name;
            var jobGroup = integrationConfig.Integration.EnumMember();
            var jobKey = JobKey.Create(jobName, jobGroup);
            var triggerKey = new TriggerKey(jobName, jobGroup);

            var jobData = new JobDataMap
            {
                [IntegrationConfigKey] = integrationConfig,
                [JobPartsKey] = jobParts?.ToList() ?? new List<string>(),
            };

            // Extra entries are copied after the defaults, so an extra entry with the same key
            // replaces the configuration or the job-part list.
            if (extraJobData != null)
            {
                foreach (var jd in extraJobData)
                    jobData[jd.Key] = jd.Value;
            }

            // A job already stored under this key returns AlreadyRunning without scheduling
            // anything.
            if (await scheduler.CheckExists(jobKey))
                return new ScheduleJobResult
                {
                    Description = jobDesc,
                    Status = DTO.Enums.ResponseStatus.AlreadyRunning,
                };

            // The job class is chosen per integration; the trigger below fires once, immediately,
            // with no repeat schedule.
            var job = JobBuilder.Create()
                .OfType(integration.GetIntegrationType())
                .WithIdentity(jobKey)
                .WithDescription(jobDesc)
                .UsingJobData(jobData)
                .Build();

            var trigger = TriggerBuilder.Create()
                .WithIdentity(triggerKey)
                .WithDescription(jobDesc)
                .StartNow()
                .Build();

            await scheduler.ScheduleJob(job, trigger);

            return new ScheduleJobResult
            {
                Message = "Job successfully scheduled",
                Description = jobDesc,
                Status = DTO.Enums.ResponseStatus.Success,
                Integration = Integration.Find(integrationConfig.Integration),
            };
        }
        catch (Exception e)
        {
            // Any exception in the try, including from Integration.Find or ScheduleJob, is
            // returned as a Failed result holding the exception instead of being rethrown.
            return new ScheduleJobResult
            {
                Message = "Failed to schedule job",
                Description = jobDesc,
                Status = DTO.Enums.ResponseStatus.Failed,
                Exception = e,
                Integration = Integration.Find(integrationConfig.Integration),
            };
        }
    }

    public static void AddDefaultQuartzService(
        this IServiceCollection services,
        IConfiguration config)
    {
        // Binds Quartz options from the Quartz config section; on shutdown the hosted service
        // waits for running jobs to finish.
        services.Configure<QuartzOptions>(config.GetConfSection(AppConfig.Quartz));
        services.AddQuartzHostedService(q => q.WaitForJobsToComplete = true);
    }

    public static void AddIntegrationPollerJob<T>(
        this IServiceCollectionQuartzConfigurator configurator,
        IConfiguration config)
        where T : IntegrationPollerJob
    {
        // The interval is built from four config integers; for example 0 days, 0 hours, 5 minutes
        // and 30 seconds gives 5m30s, repeated for the life of the scheduler.
        configurator.ScheduleJob<T>(trigger => trigger
            .WithIdentity("Poller")
            .WithDescription("Job that retrieves Integration jobs to run")
            .StartNow()
            .WithSimpleSchedule(x => x
                .WithInterval(new TimeSpan(
                    days: config.GetConf<int>(AppConfig.PollerIntervalDays),
                    hours: config.GetConf<int>(AppConfig.PollerIntervalHours),
                    minutes: config.GetConf<int>(AppConfig.PollerIntervalMinutes),
                    seconds: config.GetConf<int>(AppConfig.PollerIntervalSeconds)))
                .RepeatForever()));
    }

    public static IntegrationConfiguration? GetIntegrationConfig(this IJobExecutionContext context)
    {
        // Returns null when the key is missing or holds something other than an
        // IntegrationConfiguration.
        return context.MergedJobDataMap.TryGetValue(IntegrationConfigKey, out var val)
            ? val as IntegrationConfiguration
            : null;
    }

    /// <summary>
    /// Unlike the other accessors, this indexes the map directly; jobs from ScheduleIntegrationJob
    /// hold a List&lt;string&gt; here, and any other type casts to null.
    /// </summary>
    public static IList<string>? GetJobPartKeys(this IJobExecutionContext context)
        => context.MergedJobDataMap[JobPartsKey] as IList<string>;

    /// <summary>
    /// If the entry exists but is not an ElbetraClient, null is returned despite the non-nullable
    /// return type, and the provider is not consulted.
    /// </summary>
    public static ElbetraClient GetElbetraClient(
        this IJobExecutionContext context,
        IServiceProvider provider)
    {
        // A client passed in the job data takes precedence; otherwise the registered one is taken
        // from the service provider.
        return context.MergedJobDataMap.TryGetValue(ElbetraClientKey, out var val)
            ? val as ElbetraClient ?? default!
            : provider.GetRequiredService<ElbetraClient>();
    }
}
