/*
 * Maps a Seperator value to the literal text used to join pieces of an email body, such as a
 * newline, an HTML line break or a punctuation mark. The strings are public static fields that are
 * not readonly, so any reassignment changes what GetSeperatorText returns for every caller.
 */
namespace DalreNia.Email
{
    internal class SeperatorText
    {
        public static string NewLine = "\n";
        public static string HtmlLine = "<br />";
        public static string SemiColon = ";";
        public static string Colon = ":";
        public static string Comma = ",";
        public static string Hyphen = "-";
        public static string Underscore = "_";

        public static string GetSeperatorText(Seperator seperator)
        {
            switch (seperator)
            {
                case Seperator.HtmlLine:
                    return HtmlLine;
                case Seperator.SemiColon:
                    return SemiColon;
                case Seperator.Colon:
                    return Colon;
                case Seperator.Comma:
                    return Comma;
                case Seperator.Hyphen:
                    return Hyphen;
                case Seperator.Underscore:
                    return Underscore;
                // NewLine and any number outside the enum, such as (Seperator)99, fall through to
                // default and get "\n".
                case Seperator.NewLine:
                default:
                    return NewLine;
            }
        }
    }

    public enum Seperator
    {
        /// <summary>
        /// Values are numbered 0 to 6 in order, so NewLine is 0 and is the enum's default.
        /// </summary>
        NewLine,HtmlLine,SemiColon,Colon,Comma,Hyphen,Underscore
    }
}
