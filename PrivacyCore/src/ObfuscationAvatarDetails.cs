/*
 * Pairs an avatar's numeric id with its name and has no other behavior.
 */
namespace PrivacyCore
{
    public class ObfuscationAvatarDetails
    {
        public int AvatarID { get; set; }
        public string AvatarName { get; set; }
    }
}
