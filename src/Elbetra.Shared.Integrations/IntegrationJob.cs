/*
 * Base Quartz job that runs integration parts against an API of type T and records how each one
 * went. Execute first configures itself from the execution context, then lets the subclass
 * register parts keyed by name, and runs each part whose key was selected for this trigger. A
 * JobFeedback for each part that ran is stored in the configuration's PartFeedbacks. After the
 * loop the run date is stamped on the configuration, and the whole configuration is written back
 * through the client in one call.
 */
using Flurl.Http;
using Microsoft.Extensions.Logging;
using Quartz;
using Elbetra.Shared.Integrations.Exceptions;
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Integrations.Integrations;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations;

public abstract class IntegrationJob<T>(ILogger<IntegrationJob<T>> logger, T api) : IJob
	where T : class, IApi
{
	/// <summary>
	/// Set of part keys that will be executed.
	/// </summary>
	private IList<string> JobPartKeys = [];
	private string jobDesc = null!;
	protected readonly ILogger Logger = logger;
	protected readonly T Api = api;
	protected DateTimeOffset JobStartTime;

	/// <summary>
	/// Add all integration parts that should be executed by this job
	/// </summary>
	/// <param name="ic">Integration configuration</param>
	/// <param name="jobParts">A dictionary where the key is the job part key that is then saved to the database on success and the function that gets executed</param>
	protected abstract Task AddJobParts(IntegrationConfiguration ic, Dictionary<string, Func<DateTimeOffset?, Task>> jobParts);

	/// <summary>
	/// Get client with token to use
	/// </summary>
	protected abstract ElbetraClient GetClient(IJobExecutionContext context);
	
	/// <summary>
	/// Get WC client
	/// </summary>
	protected ElbetraClient Client { [return: System.Diagnostics.CodeAnalysis.NotNull] get; private set; } = null!;
	
	public async Task Execute(IJobExecutionContext context)
	{
		var (startTime, runId, _) = MetricUtil.Start();

		// Configuration runs outside the try block, so a missing client, configuration or
		// description, or a failed token request, propagates out of Execute and nothing is written
		// back.
		await ConfigureJob(context, startTime);
		using var _ = Logger.BeginScope($"{jobDesc} - {runId}");
		Logger.LogInformation("Job started");
		try
		{
			var jobParts = new Dictionary<string, Func<DateTimeOffset?, Task>>();
			await AddJobParts(Api.IntegrationConfig, jobParts);

			foreach (var (key, func) in jobParts)
			{
				// Parts the subclass registered but the context did not select get no feedback
				// entry at all.
				if (!ShouldRunJobPart(key)) continue;
				// RunJobPart catches its own failures, so one failing part does not stop the parts
				// after it.
				await RunJobPart(key, func);
			}
		}
		catch (IntegrationInterruptedException e)
		{
			if (e.Status == JobStatus.Error) Logger.LogError(e, "{Job} crashed on startup. Correlation-Id: {CorrId}", jobDesc, runId);
			else Logger.LogInformation("Job interrupted: {Message}", e.Message);
		}
		catch (Exception e)
		{
			Logger.LogError(e, "{Job} crashed on startup. Correlation-Id: {CorrId}", jobDesc, runId);
		}
		
		// Reached after both a normal finish and a caught failure, so once configuration succeeds
		// the start time is stored and all part feedback is saved.
		Api.IntegrationConfig.LastRunDate = startTime;
		await Client.Put(Api.IntegrationConfig);
		Logger.LogInformation("Job Done");
	}

	/// <summary>
	/// Performs all necessary setup for the job to run. Make sure to check all variables used are setup here
	/// </summary>
	/// <param name="context">IJobContext</param>
	/// <param name="startTime">Starting time of the job, so methods can complete job in reasonable time if needed</param>
	/// <exception cref="ArgumentException">If anything expected particular of the supplied context is missing</exception>
	private async Task ConfigureJob(IJobExecutionContext context, DateTimeOffset startTime)
	{
		Client = GetClient(context) ?? throw new ArgumentException("Client not found");
		Api.IntegrationConfig = context.GetIntegrationConfig() ?? throw new ArgumentException("Integration configuration not found");
		jobDesc = context.Trigger.Description ?? throw new ArgumentException("Job description not found");
		JobPartKeys = context.GetJobPartKeys();
		JobStartTime = startTime;
		// A token is fetched only for OAuth-capable APIs, and not for the invoice history import
		// integration, using the organization's external id and the integration name.
		if (Api.IntegrationConfig.Integration != Integration.InvoiceHistoryImport.Name && Api is IOAuthApi api)
		{
			var orgExternalId = Api.IntegrationConfig.Organization.ExternalId;
			var token = await Client.GetToken(orgExternalId, Api.IntegrationConfig.Integration);
			api.Token = token;
		}

		await Api.LoadDefaults();
	}

	private async Task RunJobPart(string jobPartKey, Func<DateTimeOffset?, Task> func)
	{
		var (startTime, runId, sw) = MetricUtil.Start();
		try
		{
			Logger.LogDebug("Running part: {JobPart}", jobPartKey);
			// Restart zeroes the stopwatch, so the elapsed time stored in feedback covers only
			// this part.
			sw.Restart();
			var lsr = GetLastSuccessfulRun(Api.IntegrationConfig, jobPartKey);
			await func(lsr);
			sw.Stop();
			Logger.LogDebug("Done with part {JobPart}, time: {Elapsed}", jobPartKey, sw.Elapsed);
			// Every branch carries the previously stored LastSuccessfulRun into JobFeedback.Create
			// and overwrites the entry for this key.
			Api.IntegrationConfig.PartFeedbacks[jobPartKey] = JobFeedback.Create(JobStatus.Success, sw, startTime, Api.IntegrationConfig.PartFeedbacks.GetValueOrDefault(jobPartKey)?.LastSuccessfulRun);
		}
		catch (NotImplementedException)
		{
			// A part throwing NotImplementedException is recorded as Skipped rather than Error.
			Logger.LogTrace("Part '{JobPart}' not implemented yet, skipping it", jobPartKey);
			Api.IntegrationConfig.PartFeedbacks[jobPartKey] = JobFeedback.Create(JobStatus.Skipped, sw, startTime, 
				Api.IntegrationConfig.PartFeedbacks.GetValueOrDefault(jobPartKey)?.LastSuccessfulRun, runId, "Not implemented yet");
		}
		catch (FlurlHttpException e)
		{
			// The HTTP response body is logged with the URL and status, and it becomes the stored
			// feedback message.
			var message = await e.GetResponseStringAsync();
			Logger.LogError(e, "CorrId: {CorrId} RequestUrl: {RequestUrl} HttpStatus: {Status} Response: {Response}", runId, e.Call?.Request?.Url, e.StatusCode, message);
			Api.IntegrationConfig.PartFeedbacks[jobPartKey] = JobFeedback.Create(JobStatus.Error, sw, startTime, 
				Api.IntegrationConfig.PartFeedbacks.GetValueOrDefault(jobPartKey)?.LastSuccessfulRun, runId, message);
		}
		catch (IntegrationInterruptedException e)
		{
			LogJobError(e, "IntegrationPart", jobPartKey, sw, runId);
			// The exception supplies the status here, so an interruption need not be stored as
			// Error.
			Api.IntegrationConfig.PartFeedbacks[jobPartKey] = JobFeedback.Create(e.Status, sw, startTime, 
				Api.IntegrationConfig.PartFeedbacks.GetValueOrDefault(jobPartKey)?.LastSuccessfulRun, runId, e.Message);
		}
		catch (Exception e)
		{
			LogJobError(e, "IntegrationPart", jobPartKey, sw, runId);
			Api.IntegrationConfig.PartFeedbacks[jobPartKey] = JobFeedback.Create(JobStatus.Error, sw, startTime, 
				Api.IntegrationConfig.PartFeedbacks.GetValueOrDefault(jobPartKey)?.LastSuccessfulRun, runId, e.Message);
		}
	}

	/// <summary>
	/// Only keys present in JobPartKeys run; an empty list means no part runs.
	/// </summary>
	private bool ShouldRunJobPart(string type) => JobPartKeys.IsNotEmpty() && JobPartKeys.Contains(type);
	private void LogJobError(Exception e, string type, string description, System.Diagnostics.Stopwatch sw, Guid runId)
	{
		Logger.LogError(e, "{Type} {Desc} crashed after {Elapsed} sec, Msg: {Msg}, Correlation-Id: {CorrId}", type, description, sw.Elapsed.TotalSeconds, e.Message, runId);
	}
	
	/// <summary>
	/// Returns null when delta handling is switched off for the whole configuration or for this
	/// part, or when the part has no feedback yet; otherwise it returns the stored
	/// LastSuccessfulRun. For example, with ic.SkipDelta false and a stored feedback whose
	/// SkipDelta is true, the part receives null even if it succeeded before.
	/// </summary>
	private static DateTimeOffset? GetLastSuccessfulRun(IntegrationConfiguration ic, string jobPartKey)
	{
		if (ic.SkipDelta) return null;
		ic.PartFeedbacks.TryGetValue(jobPartKey, out var jobFeedback);
		if (jobFeedback?.SkipDelta == true) return null;
		return jobFeedback?.LastSuccessfulRun;
	}
}
