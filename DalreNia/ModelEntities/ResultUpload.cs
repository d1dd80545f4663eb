/*
 * Upload outcome as a message and a validity flag; the two-argument constructor sets both at once.
 */
namespace DalreNia.ModelEntities
{
    public class ResultUpload
    {
        public string Message { get; set; }
        public bool Valid { get; set; }

        public ResultUpload()
        {
        }

        public ResultUpload(string message, bool valid)
        {
            Message = message;
            Valid = valid;
        }
    }
}
