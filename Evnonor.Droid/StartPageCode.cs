namespace Evnonor.Droid
{
    /// <summary>
    /// Why the start page is shown; startpage reads it from the intent's "code" (0 by default).
    /// </summary>
    public enum StartPageCode
    {
        CheckVersion = 0,
        NoInternet = 1,
        NoMemory = 2,
        MustUpdate = 3,
        Timeout = 4,
        Unauthorized = 5,
        Void = 6
    }
}
