using Microsoft.Win32.TaskScheduler;

namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// A scheduled task a setting switches: its state when on, when off, and the state found before.
    /// </summary>
    public class TaskInfo
    {
        public string Name { get; set; }

        public TaskState? OnState { get; set; }

        public TaskState? OffState { get; set; }

        public TaskState? Default { get; set; }
    }
}
