/*
 * Chooses colour or gray checking; Color is 0, the default.
 */
namespace DalreNia.Enums
{
    public enum ColorCheckType {  Color, Gray }
}
