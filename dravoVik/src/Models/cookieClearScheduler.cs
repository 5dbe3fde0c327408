/*
 * Describes the cookie-clearing schedule as a master on/off switch and a schedule string. Each of
 * five browsers (IE, Edge, Chrome, Firefox and Opera) also has its own enabled flag and its own
 * integer scheduler value.
 */
namespace dravoVik.Models
{
    public class CookieClearScheduler
    {
        public bool IsSchedulerOn { get; set; }
        public string SchedulerString { get; set; }
        public bool IsChromeSchedulerEnabled { get; set; }
        public bool IsOperaSchedulerEnabled { get; set; }
        public bool IsFirefoxSchedulerEnabled { get; set; }
        public bool IsIESchedulerEnabled { get; set; }
        public bool IsEdgeSchedulerEnabled { get; set; }
        public int CookieClearSchedulerIE { get; set; }
        public int CookieClearSchedulerEdge { get; set; }
        public int CookieClearSchedulerCH { get; set; }
        public int CookieClearSchedulerFF { get; set; }
        public int CookieClearSchedulerOpera { get; set; }
    }
}
