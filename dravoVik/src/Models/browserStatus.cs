/*
 * Holds one boolean flag for each of Chrome, Firefox, Opera, Edge and IE.
 */
namespace dravoVik.Models
{
    public class BrowserStatus
    {
        public bool Chrome { get; set; }
        public bool Firefox { get; set; }
        public bool Opera { get; set; }
        public bool Edge { get; set; }
        public bool IE { get; set; }
    }
}
