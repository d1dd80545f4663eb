using Android.App;

namespace Evnonor.Droid
{
    /// <summary>
    /// Base of the activities shown before the login (loginpage, RegisterAc)
    /// </summary>
    public class BaseActivity : Activity
    {
    }
}
