/*
 * Declares a public class that has no members.
 */
namespace PrivacyCore.Helper
{
    public class EnumHelper
    {
    }
}
