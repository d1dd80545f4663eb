/*
 * Reports a tab update's boolean result together with a FormStatus value.
 */
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class UpdateTabResult
    {
        public bool Result { get; set; }
        public FormStatus Status { get; set; }
    }
}
