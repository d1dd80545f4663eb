/*
 * Site codes; only Evnonor exists, as 1, so 0 names no site.
 */
namespace DalreNia.Enums
{
    public enum Site
    {
        Evnonor = 1
    }
}
