/*
 * Plain data holder for three independent boolean flags, each false by default.
 */
namespace Evnonor.Droid.Global
{
    public class TabsShow
    {
        public bool ModelChanged { get; set; }
        public bool MoreChildren { get; set; }
        public bool StatusChanged { get; set; }
    }
}
