namespace DalreNia.Enums
{
    public enum UserTypes
    {
        none = -1,
        RegularUser = 0,      // this option will give them no logins except to check on passport debug
        Agent = 1,
        CSR = 2
    }
}
