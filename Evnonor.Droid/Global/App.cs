namespace Evnonor.Droid.Global
{
    public static class App
    {
        /// <summary>
        /// The file the camera writes the photo it takes into
        /// </summary>
        public static Java.IO.File _file;
    }
}
