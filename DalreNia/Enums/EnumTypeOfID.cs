/*
 * Says whose ID a value is: applicant, spouse or child, numbered from 0.
 */
namespace DalreNia.Enums
{
    public enum TypeOfID
    {
        ApplicantUnique = 0,
        SpouseUnique = 1,
        ChildID = 2
    }
}
