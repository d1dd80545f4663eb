/*
 * Contract for writing a byte array to a named file, with a string as the result.
 */
namespace Evnonor.Droid.Global
{
    public interface IAndroidExternalStorageWriter
    {
        string CreateFile(string filename, byte[] bytes);
    }
}
