/*
 * Reads and changes the state of Windows Task Scheduler tasks named by TaskInfo entries, through
 * the shared TaskService of the Microsoft.Win32.TaskScheduler library. ReadTaskStates stores each
 * found task's current state in Default. UpdateTaskStatus later moves a task toward Default,
 * OnState or OffState by stopping, disabling, enabling or running it. Tasks are looked up by name
 * across all folders, and both methods skip a task that is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using velraren.SDK.Helper;
using Priroto.TrackOFF.Model;

namespace Priroto.TrackOFF.Helper
{
    public class TaskSchedulerHelper
    {
        /// <summary>
        /// Update Task Status
        /// </summary>
        /// <param name="taskInfos"></param>
        /// <param name="isTurnOn"></param>
        /// <param name="isRevert"></param>
        public void UpdateTaskStatus(List<TaskInfo> taskInfos, bool isTurnOn, bool isRevert = false)
        {
            // A null list does nothing. Each task has its own try, so a failure is logged and the
            // remaining tasks are still processed.
            foreach (var task in taskInfos ?? Enumerable.Empty<TaskInfo>())
            {
                try
                {
                    Task scheduledTask = TaskService.Instance.FindTask(task.Name, true);

                    // This starting value is not acted on, because it is replaced before the
                    // switch whenever the task is found.
                    TaskState? state = TaskState.Disabled;
                    if (scheduledTask != null)
                    {
                        // isRevert outranks isTurnOn. A null target, such as a Default that was
                        // never read, leaves the task unchanged.
                        if (isRevert)
                        {
                            state = task.Default;
                        }
                        else
                        {
                            state = isTurnOn ? task.OnState : task.OffState;
                        }

                        if (state != null)
                        {
                            switch (state)
                            {
                                // To reach Disabled, a running or active task is stopped first and
                                // then disabled. A task that is already disabled is left alone.
                                case TaskState.Disabled:
                                    //Task is already disabled
                                    if (scheduledTask.State == TaskState.Disabled)
                                    {
                                        break;
                                    }
                                    if (scheduledTask.State == TaskState.Running || scheduledTask.IsActive)
                                    {
                                        scheduledTask.Stop();
                                    }
                                    scheduledTask.Enabled = false;
                                    break;
                                // To reach Ready, the task is enabled unless it is queued and is
                                // then started at once with Run. For example, a Disabled task with
                                // target Ready is enabled and run, while a task that is already
                                // Ready is neither enabled nor run.
                                case TaskState.Ready:
                                    //Task is already enabled
                                    if (scheduledTask.State == TaskState.Ready)
                                    {
                                        break;
                                    }
                                    if (scheduledTask.State != TaskState.Queued)
                                    {
                                        scheduledTask.Enabled = true;
                                    }
                                    scheduledTask.Run();
                                    break;
                                // These targets only enable the task, unless it is queued, and
                                // never start it. A captured Running state is therefore restored
                                // as enabled but not running.
                                case TaskState.Unknown:
                                case TaskState.Queued:
                                case TaskState.Running:
                                    if (scheduledTask.State != TaskState.Queued)
                                    {
                                        scheduledTask.Enabled = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.WriteLogEntries("TaskSchedulerHelper => UpdateTaskStatus ");
                }
            }
        }

        public void ReadTaskStates(List<TaskInfo> taskInfos)
        {
            foreach (var task in taskInfos ?? Enumerable.Empty<TaskInfo>())
            {
                try
                {
                    Task scheduledTask = TaskService.Instance.FindTask(task.Name, true);
                    if (scheduledTask != null)
                    {
                        // Default is overwritten only when the task exists, so a missing task
                        // keeps its earlier Default, which may be null.
                        task.Default = scheduledTask.State;
                    }
                }
                catch (Exception ex)
                {
                    ex.WriteLogEntries("TaskSchedulerHelper => ReadTaskStates ");
                }
            }
        }
    }
}
