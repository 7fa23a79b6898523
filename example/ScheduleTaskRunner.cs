/*
 * A hosted loop that polls the task service and runs each task that is due. It finds a task's
 * class by its type name across all loaded assemblies and builds it through the engine, so the
 * task's dependencies come from the app's services.
 */
using Nop.Core.Infrastructure;
using Nop.Services.ScheduleTasks;

namespace XMLFeeder.Example;

/// <summary>
/// Every few seconds runs each enabled task whose period has passed since its last run, or that never ran
/// </summary>
public class ScheduleTaskRunner(IScheduleTaskService scheduleTaskService, ILogger<ScheduleTaskRunner> logger) : BackgroundService
{
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            foreach (var task in await scheduleTaskService.GetAllTasksAsync())
            {
                // A null LastStartUtc makes the comparison false, so a task that never ran is due.
                // With Seconds 60 and a start 30 s ago, the task is skipped.
                if (!task.Enabled || task.LastStartUtc?.AddSeconds(task.Seconds) > DateTime.UtcNow)
                    continue;

                // The start is stamped before running, so a failing task still waits its full
                // period before the next try.
                task.LastStartUtc = DateTime.UtcNow;
                try
                {
                    // First throws when no loaded assembly has the type, and the catch logs that
                    // like any other task failure.
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(task.Type)).First(t => t != null);
                    await ((IScheduleTask)EngineContext.Current.ResolveUnregistered(type)).ExecuteAsync();
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Task {Name} failed", task.Name);
                }
            }

            await Task.Delay(Interval, stoppingToken);
        }
    }
}
