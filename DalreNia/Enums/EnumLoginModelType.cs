/*
 * Kinds of login account, API, station or registered user, numbered from 1.
 */
namespace DalreNia.Enums
{
    public enum LoginModelType
    {
        ApiUser = 1,
        StationUser = 2,
        RegUser = 3
    }
}
