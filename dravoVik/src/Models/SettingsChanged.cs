/*
 * Records one setting's checked state together with its id and subgroup id.
 */
namespace dravoVik.Models
{
    public class SettingsChanged
    {
        public int Id { get; set; }
        public bool IsChecked { get; set; }
        public int SubGroupId { get; set; }
    }
}
