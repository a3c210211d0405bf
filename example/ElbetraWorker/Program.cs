// Runs the shared library the way a worker service does: a Generic Host with Quartz, the platform
// client, the poller and one ERP handler. Start the platform stand-in first (see the README).
using Elbetra.Shared.Integrations.Extensions;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using ElbetraWorker;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Quartz;
using Quartz.Impl.Matchers;

var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
var config = builder.Configuration;

builder.Services.AddStronglyTypedEnums();
builder.Services.AddApiElbetraClient<OAuth2LocalFileCache>();
builder.Services.AddTransient<EAccountingApi>();
builder.Services.AddDefaultQuartzService(config);
builder.Services.AddQuartz(q =>
{
    q.AddIntegrationPollerJob<ExamplePoller>(config);
    q.AddJobListener<FeedbackPrinter>(GroupMatcher<JobKey>.GroupEquals("EACCOUNTING"));
});

await builder.Build().RunAsync();
