/*
 * Welcome page data: an int message type, the form status and version details.
 */
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class WelcomeModel
    {
        public int MessageType { get; set; }
        public FormStatus FormStatus { get; set; }
        public VersionUpdate Version { get; set; }
    }
}
