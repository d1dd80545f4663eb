namespace Evnonor.Droid
{
    public static class GlobalConstant
    {
        /// <summary>
        /// true points the app at the test services
        /// </summary>
        public static readonly bool TEST_SERVICE = false;
    }
}
