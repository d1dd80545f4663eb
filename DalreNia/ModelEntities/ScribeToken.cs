/*
 * Wraps a single Token string and carries no other data.
 */
namespace DalreNia.ModelEntities
{
    public class ScribeToken
    {
        public string Token { get; set; }
    }
}
