/*
 * Data holder pairing a numeric AvatarID with its AvatarName; it has no logic.
 */
namespace velraren.SDK.Model
{
    public class ObfuscationAvatarDetails
    {
        public int AvatarID { get; set; }

        public string AvatarName { get; set; }
    }
}
