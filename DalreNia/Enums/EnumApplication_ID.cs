/*
 * Identifies the Android and iOS app builds; 0 matches neither value.
 */
namespace DalreNia.Enums
{
    public enum Application_ID
    {
        Evnonor_App_ANDROID = 1,
        Evnonor_App_IOS = 2
    }
}
