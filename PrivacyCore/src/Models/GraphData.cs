using System.Collections.Generic;

namespace PrivacyCore.Models
{
    /// <summary>
    /// A chart as stored in Config (LastSixDaysData, LastSixMonthsData): the slots and their labels.
    /// </summary>
    public class GraphData
    {
        public List<ScoreData> ScoreDetails { get; set; }
        public List<string> Label { get; set; }
    }
}
