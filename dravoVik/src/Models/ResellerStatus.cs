/*
 * Wraps a single integer status value for a reseller.
 */
namespace dravoVik.Models
{
    public class ResellerStatus
    {
        public int status { get; set; }
    }
}
