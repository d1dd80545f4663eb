/*
 * Registration form fields as lower-case utm_ properties: first and last name, phone country and
 * number, email, birth country and utm_siteidkey.
 */
namespace DalreNia.ModelEntities
{
    public class Registration
    {
        public string utm_fname { get; set; }
        public string utm_lname { get; set; }
        public string utm_phonecountry { get; set; }
        public string utm_phonenum { get; set; }
        public string utm_email { get; set; }
        public string utm_birthcountry { get; set; }
        public string utm_siteidkey { get; set; }
    }
}
