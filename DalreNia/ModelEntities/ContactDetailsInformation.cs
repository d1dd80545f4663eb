/*
 * A person's contact data: two emails, a street address split into parts with a country ID, and
 * telephone, mobile and fax numbers. Each number has a country-code ID, the local number and a
 * separate Full string; Telephone also keeps the code's text. No Full value is built here from its
 * parts.
 */
namespace DalreNia.ModelEntities
{
    public class ContactDetailsInformation
    {
        public string Email { get; set; }
        public string Email2 { get; set; }
        public string AddressStreet { get; set; }
        public string AddressHouseNumber { get; set; }
        public string AddressCity { get; set; }
        public string AddressZipCode { get; set; }
        public string AddressProvstate { get; set; }
        public int CountryID { get; set; }
        public string TelephoneCountryCode { get; set; }
        public int TelephoneCountryCodeID { get; set; }
        public string Telephone { get; set; }
        public string TelephoneFull { get; set; }
        public int MobilephoneCountryCodeID { get; set; }
        public string Mobilephone { get; set; }
        public string MobilephoneFull { get; set; }
        public int FaxNumberCountryCodeID { get; set; }
        public string FaxNumber { get; set; }
        public string FaxNumberFull { get; set; }
    }
}
