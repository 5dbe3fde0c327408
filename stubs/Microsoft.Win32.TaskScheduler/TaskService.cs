// Stand-in for the Windows Task Scheduler managed wrapper (Microsoft.Win32.TaskScheduler): only the
// members the client calls. A task exists when its definition file is in the task store
// (%SystemRoot%\System32\Tasks, one file per task, named after the task, in folders); its enabled
// flag is read from the file's <Settings><Enabled> and then held for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskState
    {
        Unknown,
        Disabled,
        Queued,
        Ready,
        Running
    }

    public sealed class TaskService
    {
        private static readonly TaskService instance = new TaskService();
        private readonly Dictionary<string, Task> tasks = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);

        public static TaskService Instance => instance;

        private static string StorePath =>
            Path.Combine(Environment.GetEnvironmentVariable("SystemRoot") ?? @"C:\Windows", "System32", "Tasks");

        /// <summary>
        /// Finds the task with this name in the root folder, or in every folder when searchAllFolders is true; null when none.
        /// </summary>
        public Task FindTask(string name, bool searchAllFolders = true)
        {
            if (string.IsNullOrEmpty(name) || !Directory.Exists(StorePath))
                return null;
            string file = Directory.GetFiles(StorePath, "*", searchAllFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
            if (file == null)
                return null;
            lock (tasks)
            {
                Task task;
                if (!tasks.TryGetValue(file, out task))
                {
                    task = new Task(name, ReadEnabled(file));
                    tasks.Add(file, task);
                }
                return task;
            }
        }

        private static bool ReadEnabled(string file)
        {
            try
            {
                var enabled = XDocument.Load(file).Descendants().FirstOrDefault(e => e.Name.LocalName == "Enabled" && e.Parent?.Name.LocalName == "Settings");
                return enabled == null || !string.Equals(enabled.Value.Trim(), "false", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return true;
            }
        }
    }

    public sealed class Task
    {
        private bool running;

        internal Task(string name, bool enabled)
        {
            Name = name;
            Enabled = enabled;
        }

        public string Name { get; }

        public bool Enabled { get; set; }

        /// <summary>Enabled; the stand-in's tasks have no triggers of their own to expire.</summary>
        public bool IsActive => Enabled;

        public TaskState State => !Enabled ? TaskState.Disabled : running ? TaskState.Running : TaskState.Ready;

        /// <summary>Starts an instance; it runs until Stop (the stand-in has no action that would end it).</summary>
        public void Run()
        {
            if (!Enabled)
                throw new InvalidOperationException("The task is disabled.");
            running = true;
        }

        public void Stop()
        {
            running = false;
        }
    }
}
