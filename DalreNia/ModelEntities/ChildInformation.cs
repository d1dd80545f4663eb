/*
 * One child's record: an int ChildID and a string Unique, names, nullable sex and birth date plus
 * separate day, month and year numbers, birth place, and a photo with its status. The copy
 * constructor duplicates another child field by field.
 */
using System;
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class ChildInformation
    {
        public int ChildID { get; set; }
        public string Unique { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public bool? Male { get; set; }
        public DateTime? BirthDate { get; set; }
        public int BirthDateDay { get; set; }
        public int BirthDateMonth { get; set; }
        public int BirthDateYear { get; set; }
        public string BirthCity { get; set; }
        public int BirthCountryID { get; set; }
        public string Image { get; set; }
        public bool Thumbnail { get; set; }
        public PictureStatus ImageStatus { get; set; }

        public ChildInformation()
        {
        }

        /// <summary>
        /// Copies ChildID and Unique too, so the copy carries the same identity as info; a null
        /// info throws on the first read.
        /// </summary>
        public ChildInformation(ChildInformation info)
        {
            ChildID = info.ChildID;
            Unique = info.Unique;
            FirstName = info.FirstName;
            LastName = info.LastName;
            MiddleName = info.MiddleName;
            Male = info.Male;
            BirthDate = info.BirthDate;
            BirthDateDay = info.BirthDateDay;
            BirthDateMonth = info.BirthDateMonth;
            BirthDateYear = info.BirthDateYear;
            BirthCity = info.BirthCity;
            BirthCountryID = info.BirthCountryID;
            Image = info.Image;
            Thumbnail = info.Thumbnail;
            ImageStatus = info.ImageStatus;
        }
    }
}
