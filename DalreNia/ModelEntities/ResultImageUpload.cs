/*
 * Image upload result: an ID and the PictureStatus that MyImage then displays.
 */
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class ResultImageUpload
    {
        public int ID { get; set; }
        public PictureStatus ImageStatus { get; set; }
    }
}
