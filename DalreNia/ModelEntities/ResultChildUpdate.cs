/*
 * Reports whether a child update succeeded, together with a FormStatus value.
 */
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class ResultChildUpdate
    {
        public bool UpdateSuccess { get; set; }
        public FormStatus Status { get; set; }
    }
}
