using DalreNia.Enums;

namespace DalreNia.ModelEntities
{
    public class LoginEvnonorModel
    {
        public string AuthKey { get; set; }
        public int UniqueNum { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public FormStatus Status { get; set; }
        public int MaritalStatus { get; set; }
        public int? NumOfChildren { get; set; }
        public bool Paid { get; set; }

        // marital statuses of the app's list that have a spouse: 2 Married, 5 Legally separated,
        // 6 Married to a US citizen or green-card holder
        public bool ShowSpouse { get { return MaritalStatus == 2 || MaritalStatus == 5 || MaritalStatus == 6; } }
        public bool ShowChildren { get { return NumOfChildren > 0; } }
    }
}
