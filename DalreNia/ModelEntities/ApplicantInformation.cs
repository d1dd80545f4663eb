/*
 * An applicant's personal record: names, sex, birth date, birth and residence countries by ID,
 * family size, education, profession and English level IDs, and a photo with its status and an
 * attached CV. The birth date is kept both as a nullable DateTime and as separate day, month and
 * year numbers. The copy constructor duplicates another record field by field.
 */
using System;
using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class ApplicantInformation
    {
        public int Unique { get; set; }
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public bool? IsMale { get; set; }
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// Nothing in this class keeps BirthDateDay, BirthDateMonth and BirthDateYear in step with
        /// BirthDate; each is set on its own, and an unset int reads 0.
        /// </summary>
        public int BirthDateDay { get; set; }
        public int BirthDateMonth { get; set; }
        public int BirthDateYear { get; set; }
        public string BirthCity { get; set; }
        public int BirthCountryID { get; set; }
        public int NativityCountryID { get; set; }
        public int MaritalStatusID { get; set; }
        public int NumChildren { get; set; }
        public int ResidentialCountryID { get; set; }
        public int EducationLevelID { get; set; }
        public int? ProfessionID { get; set; }
        public int? ProfessionTimeID { get; set; }
        public int? EnglishLevelID { get; set; }
        public string Image { get; set; }
        public bool Thumbnail { get; set; }
        public PictureStatus ImageStatus { get; set; }
        public FileResults CV { get; set; }

        public ApplicantInformation()
        {
        }

        /// <summary>
        /// A shallow copy: CV is a FileResults reference, so the copy and info share one file
        /// object, and a change to info.CV.FileName shows in both. A null info throws
        /// NullReferenceException on the first read.
        /// </summary>
        public ApplicantInformation(ApplicantInformation info)
        {
            Unique = info.Unique;
            UserId = info.UserId;
            FirstName = info.FirstName;
            LastName = info.LastName;
            MiddleName = info.MiddleName;
            IsMale = info.IsMale;
            BirthDate = info.BirthDate;
            BirthDateDay = info.BirthDateDay;
            BirthDateMonth = info.BirthDateMonth;
            BirthDateYear = info.BirthDateYear;
            BirthCity = info.BirthCity;
            BirthCountryID = info.BirthCountryID;
            NativityCountryID = info.NativityCountryID;
            MaritalStatusID = info.MaritalStatusID;
            NumChildren = info.NumChildren;
            ResidentialCountryID = info.ResidentialCountryID;
            EducationLevelID = info.EducationLevelID;
            ProfessionID = info.ProfessionID;
            ProfessionTimeID = info.ProfessionTimeID;
            EnglishLevelID = info.EnglishLevelID;
            Image = info.Image;
            Thumbnail = info.Thumbnail;
            ImageStatus = info.ImageStatus;
            CV = info.CV;
        }
    }
}
