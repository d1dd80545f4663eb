/*
 * Plain data holder pairing a value string with its display text.
 */
namespace Evnonor.Droid.Global
{
    public class SpinnerItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
