/*
 * Holds one tracking entry: an id, a timestamp, a source, a script, a blocked flag, an integer
 * score and a category.
 */
using System;

namespace PrivacyCore.Models.Helpers
{
    public class Trackings
    {
        public int Id { get; set; }
        public DateTime DateTime { get; set; }
        public string Source { get; set; }
        public string Script { get; set; }
        public bool Blocked { get; set; }
        public int Score { get; set; }
        public string Category { get; set; }
    }
}
