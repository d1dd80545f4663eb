/*
 * Registration outcome as a success flag, a URL and error text.
 */
namespace DalreNia.ModelEntities
{
    public class RegisterResult
    {
        public bool Succeeded { get; set; }
        public string Url { get; set; }
        public string Error { get; set; }
    }
}
