/*
 * Pairs a file name with the file's content as Base64 text.
 */
namespace DalreNia.ModelEntities
{
    public class FileResults
    {
        public string FileName { get; set; }
        public string DataBase64String { get; set; }
    }
}
