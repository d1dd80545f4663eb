/*
 * Numbers user actions, from login and registration through tab completion and photo uploads to
 * finishing stage 1.
 */
namespace DalreNia.Enums
{
    public enum Action_Type
    {
        Login = 1,
        Register = 2,
        Applicat_Tab_Complete = 3,
        Spouse_Tab_Complete = 4,
        Children_Tab_Complete = 5,
        Contact_Tab_Complete = 6,
        Applicat_Tab_Photo_Upload = 7,
        Spouse_Tab_Photo_Upload = 8,
        Child_Tab_Photo_Upload = 9,
        Application_Complete_Stage_1 = 10
    }
}
