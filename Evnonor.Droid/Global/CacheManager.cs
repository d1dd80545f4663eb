/*
 * Keeps the current applicant's information in memory; it starts empty until a caller assigns
 * Applicant.
 */
using DalreNia;
using DalreNia.ModelEntities;

namespace Evnonor.Droid.Global
{
    public class CacheManager
    {
        public CacheManager()
        {
            Applicant = null;
        }

        public DalreNia.ModelEntities.ApplicantInformation Applicant { get; set; }
    }
}
