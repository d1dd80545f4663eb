/*
 * Department codes are not contiguous: 0, 5, 7 and 11 match no named value, and none is -1.
 */
namespace DalreNia.Enums
{
    public enum Department
    {
        none = -1,
        Evnonor = 1,
        Natively = 2,
        Selvazo = 3,
        Upgrade = 4,
        Pelsanix = 6,
        StudentVisa = 8,
        Canada = 10,
        Obnetia = 9,
        NewZeland = 12
    }
}
