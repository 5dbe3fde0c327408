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
            foreach (var task in taskInfos ?? Enumerable.Empty<TaskInfo>())
            {
                try
                {
                    Task task1 = TaskService.Instance.FindTask(task.Name, true);

                    TaskState? state = TaskState.Disabled;
                    if (task1 != null)
                    {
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
                                case TaskState.Disabled:
                                    //Task is already disabled
                                    if (task1.State == TaskState.Disabled)
                                    {
                                        break;
                                    }
                                    // A running or active task is stopped before it is disabled.
                                    if (task1.State == TaskState.Running || task1.IsActive)
                                    {
                                        task1.Stop();
                                    }
                                    task1.Enabled = false;
                                    break;
                                case TaskState.Ready:
                                    //Task is already enabled
                                    if (task1.State == TaskState.Ready)
                                    {
                                        break;
                                    }
                                    // A queued task is not enabled again. Ready also starts the
                                    // task at once with Run.
                                    if (task1.State != TaskState.Queued)
                                    {
                                        task1.Enabled = true;
                                    }
                                    task1.Run();
                                    break;
                                // These states only make sure the task is enabled; the task is not
                                // run.
                                case TaskState.Unknown:
                                case TaskState.Queued:
                                case TaskState.Running:
                                    if (task1.State != TaskState.Queued)
                                    {
                                        task1.Enabled = true;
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

        /// <summary>
        /// Records the current state of each task as its Default. Tasks that cannot be found keep
        /// their previous Default.
        /// </summary>
        public void ReadTaskStates(List<TaskInfo> taskInfos)
        {
            foreach (var task in taskInfos ?? Enumerable.Empty<TaskInfo>())
            {
                try
                {
                    Task task1 = TaskService.Instance.FindTask(task.Name, true);
                    if (task1 != null)
                    {
                        task.Default = task1.State;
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
