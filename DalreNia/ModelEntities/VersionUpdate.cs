/*
 * Version check data: a version code, MustUpdate as an int, and TimedOut and UnAuth flags.
 */
namespace DalreNia.ModelEntities
{
    public class VersionUpdate
    {
        public int VersionCode { get; set; }
        public int MustUpdate { get; set; }
        public bool TimedOut { get; set; }
        public bool UnAuth { get; set; }
    }
}
