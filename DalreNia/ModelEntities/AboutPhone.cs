/*
 * Holds a device's build number, Manufactures text and OS text; the three-argument constructor
 * maps sdk to Build and device to Manufactures.
 */
namespace DalreNia.ModelEntities
{
    public class AboutPhone
    {
        public int Build { get; set; }
        public string Manufactures { get; set; }
        public string OS { get; set; }

        public AboutPhone()
        {
        }

        public AboutPhone(int sdk, string device, string os)
        {
            Build = sdk;
            Manufactures = device;
            OS = os;
        }
    }
}
