/*
 * Holds app-wide Typeface values in static properties; the private constructor blocks instances,
 * and the main, secondary and bold fonts can only be set inside this assembly.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;


namespace Evnonor.Droid.Global
{
    public class FontsAccess
    {
        public static Typeface Calibri { get; set; }
        public static Typeface OpenSans { get; set; }


        public static Typeface MainFont { get; internal set; }

        public static Typeface SecondaryFont { get; internal set; }

        public static Typeface BoldFont { get; internal set; }



        private FontsAccess()
        {

        }


    }

}
