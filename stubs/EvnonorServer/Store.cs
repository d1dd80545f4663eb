// Stand-in for the app's web API (the maker's server): what it holds, in memory, and the rules of the form status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalreNia.Enums;
using DalreNia.LogError;
using DalreNia.ModelEntities;
using StbImageSharp;
using StbImageWriteSharp;

namespace EvnonorServer
{
    public class Account
    {
        public int Unique { get; set; }
        public string Password { get; set; }
        public string AuthKey { get; set; }
        public string Email { get; set; }
        // Image holds the photo as uploaded (base64 JPEG), ImageStatus what the server made of it
        public ApplicantInformation Applicant { get; set; }
        public bool ApplicantSaved { get; set; }
        public ApplicantInformation Spouse { get; set; }
        public bool SpouseSaved { get; set; }
        public List<ChildInformation> Children { get; } = new List<ChildInformation>();
        public HashSet<int> SavedChildren { get; } = new HashSet<int>();
        public ContactDetailsInformation Contact { get; set; }
        public bool ContactSaved { get; set; }
        public FileResults ApplicantCV { get; set; }
        public FileResults SpouseCV { get; set; }
        public string PushToken { get; set; }
        public bool Paid { get; set; }

        static bool HasPhoto(PictureStatus s) { return s != PictureStatus.Missing && s != PictureStatus.NotValid; }

        // NewUser until a tab is saved, then Autosaved; CompleteForm once the applicant, the spouse (when the marital status has one),
        // as many children as the applicant has, and the contact are saved, each person with a valid photo.
        public FormStatus Status
        {
            get
            {
                if (!ApplicantSaved && !SpouseSaved && SavedChildren.Count == 0 && !ContactSaved)
                    return FormStatus.NewUser;
                bool hasSpouse = new LoginEvnonorModel { MaritalStatus = Applicant.MaritalStatusID }.ShowSpouse;
                bool complete = ApplicantSaved && HasPhoto(Applicant.ImageStatus) && ContactSaved
                    && (!hasSpouse || SpouseSaved && HasPhoto(Spouse.ImageStatus))
                    && Children.Count(c => SavedChildren.Contains(c.ChildID) && HasPhoto(c.ImageStatus)) >= Applicant.NumChildren;
                return complete ? FormStatus.CompleteForm : FormStatus.Autosaved;
            }
        }

        // WelcomeModel.MessageType: 1 new form (NewUser), 2 applicant tab not yet saved with a valid photo,
        // 3 applicant done but other tabs missing, 8 form complete.
        public int MessageType
        {
            get
            {
                var status = Status;
                if (status == FormStatus.NewUser) return 1;
                if (status == FormStatus.CompleteForm) return 8;
                return ApplicantSaved && HasPhoto(Applicant.ImageStatus) ? 3 : 2;
            }
        }

        public LoginEvnonorModel Login()
        {
            return new LoginEvnonorModel
            {
                AuthKey = AuthKey, UniqueNum = Unique, Password = Password, FirstName = Applicant.FirstName,
                LastName = Applicant.LastName, MaritalStatus = Applicant.MaritalStatusID, NumOfChildren = Applicant.NumChildren,
                Paid = Paid, Status = Status
            };
        }
    }

    public class Mail
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public class LoggedError
    {
        public int Unique { get; set; } // 0: logged anonymously
        public LogEntryNet Entry { get; set; }
    }

    public class Store
    {
        // birth-country values of the app's countries list that the lottery leaves out: Brazil 30, Canada 38, China 44,
        // India 99, Mexico 140, Nigeria 154, United Kingdom 237, United States 251, Puerto Rico 182
        public static readonly int[] LeftOutBirthCountries = { 30, 38, 44, 99, 140, 154, 237, 251, 182 };

        public int LatestVersionCode { get; set; }
        public int MustUpdateVersionCode { get; set; }
        // billing: PerformPayment answers unpaid unless a test sets this
        public bool PaymentsSucceed { get; set; }
        public List<Account> Accounts { get; } = new List<Account>();
        public List<Mail> Outbox { get; } = new List<Mail>();
        public List<LoggedError> ErrorLogs { get; } = new List<LoggedError>();
        public List<int> PaymentAttempts { get; } = new List<int>();
        public TextWriter MailLog { get; set; }

        int mNextUnique = 100001, mNextChildId = 1;
        readonly Random mRandom = new Random();

        public Account FindByKey(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
                return null;
            string key = authorization.Substring(6).Trim();
            return Accounts.FirstOrDefault(a => a.AuthKey == key);
        }

        public Account FindByEmail(string email)
        {
            return Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public RegisterResult Register(Dictionary<string, string> form)
        {
            foreach (var field in new[] { "utm_fname", "utm_lname", "utm_phonecountry", "utm_phonenum", "utm_email", "utm_birthcountry" })
                if (!form.TryGetValue(field, out string v) || string.IsNullOrWhiteSpace(v))
                    return new RegisterResult { Succeeded = false, Error = "Missing field " + field };
            if (FindByEmail(form["utm_email"]) != null)
                return new RegisterResult { Succeeded = false, Error = "This e-mail address is already registered" };
            int birthCountry = Number(form["utm_birthcountry"]);
            if (LeftOutBirthCountries.Contains(birthCountry))
                return new RegisterResult { Succeeded = true, Url = "/eligibilitytest?country=" + birthCountry };

            // the login page takes passwords of 1 to 5 characters
            const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
            var account = new Account
            {
                Unique = mNextUnique++, Email = form["utm_email"].Trim(), AuthKey = Guid.NewGuid().ToString("N"),
                Password = new string(Enumerable.Range(0, 5).Select(i => chars[mRandom.Next(chars.Length)]).ToArray()),
                Spouse = new ApplicantInformation { ImageStatus = PictureStatus.Missing },
                Contact = new ContactDetailsInformation
                {
                    Email = form["utm_email"].Trim(), TelephoneCountryCode = form["utm_phonecountry"],
                    TelephoneCountryCodeID = Number(form["utm_phonecountry"]), Telephone = form["utm_phonenum"],
                    TelephoneFull = form["utm_phonecountry"] + "-" + form["utm_phonenum"]
                }
            };
            account.Applicant = new ApplicantInformation
            {
                Unique = account.Unique, UserId = account.Unique.ToString(), FirstName = form["utm_fname"].Trim(),
                LastName = form["utm_lname"].Trim(), BirthCountryID = birthCountry, ImageStatus = PictureStatus.Missing
            };
            Accounts.Add(account);
            return new RegisterResult { Succeeded = true, Url = "/form?unique=" + account.Unique };
        }

        public int SendMail(string email)
        {
            var account = FindByEmail(email);
            if (account == null)
                return 0;
            var mail = new Mail
            {
                To = account.Email, Subject = "Your Evnonor account",
                Body = "Dear " + account.Applicant.FirstName + " " + account.Applicant.LastName + ",\nyour unique number is "
                       + account.Unique + " and your password is " + account.Password + "."
            };
            Outbox.Add(mail);
            MailLog?.WriteLine("mail to " + mail.To + ": " + mail.Subject + "\n" + mail.Body);
            return 1;
        }

        public UpdateTabResult SaveApplicant(Account account, ApplicantInformation info, bool spouse)
        {
            var stored = spouse ? account.Spouse : account.Applicant;
            var saved = new ApplicantInformation(info)
            {
                Unique = account.Unique, UserId = account.Unique.ToString(),
                BirthDate = Day(info.BirthDate, info.BirthDateDay, info.BirthDateMonth, info.BirthDateYear),
                Image = stored.Image, ImageStatus = stored.ImageStatus, Thumbnail = false, CV = null
            };
            if (spouse) { account.Spouse = saved; account.SpouseSaved = true; }
            else { account.Applicant = saved; account.ApplicantSaved = true; }
            // each child the applicant declares gets a record for the children tab to fill
            while (!spouse && account.Children.Count < saved.NumChildren)
                account.Children.Add(new ChildInformation { ChildID = mNextChildId++, Unique = account.Unique.ToString(), ImageStatus = PictureStatus.Missing });
            return new UpdateTabResult { Result = true, Status = account.Status };
        }

        public ApplicantInformation GetApplicant(Account account, bool spouse, bool attachCV, int thumbnailLargestSide)
        {
            var info = new ApplicantInformation(spouse ? account.Spouse : account.Applicant);
            info.Image = Thumbnail(info.Image, thumbnailLargestSide, out bool scaled);
            info.Thumbnail = scaled;
            info.CV = attachCV ? (spouse ? account.SpouseCV : account.ApplicantCV) : null;
            return info;
        }

        public List<ChildInformation> GetChildren(Account account, int thumbnailLargestSide)
        {
            return account.Children.Select(c =>
            {
                var child = new ChildInformation(c);
                child.Image = Thumbnail(c.Image, thumbnailLargestSide, out bool scaled);
                child.Thumbnail = scaled;
                return child;
            }).ToList();
        }

        // children with an id update the stored one (its photo kept), the others are added with a new id
        public List<ResultChildUpdate> SaveChildren(Account account, List<ChildInformation> children)
        {
            foreach (var info in children)
            {
                var stored = account.Children.FirstOrDefault(c => c.ChildID == info.ChildID && info.ChildID > 0);
                var saved = new ChildInformation(info)
                {
                    ChildID = stored?.ChildID ?? mNextChildId++, Unique = account.Unique.ToString(),
                    BirthDate = Day(info.BirthDate, info.BirthDateDay, info.BirthDateMonth, info.BirthDateYear),
                    Image = stored?.Image, ImageStatus = stored?.ImageStatus ?? PictureStatus.Missing, Thumbnail = false
                };
                if (stored != null)
                    account.Children[account.Children.IndexOf(stored)] = saved;
                else
                    account.Children.Add(saved);
                account.SavedChildren.Add(saved.ChildID);
            }
            var status = account.Status;
            return children.Select(c => new ResultChildUpdate { UpdateSuccess = true, Status = status }).ToList();
        }

        public ResultChildUpdate DeleteChild(Account account, int childId)
        {
            var child = account.Children.FirstOrDefault(c => c.ChildID == childId);
            if (child != null)
            {
                account.Children.Remove(child);
                account.SavedChildren.Remove(childId);
                if (account.Applicant.NumChildren > 0)
                    account.Applicant.NumChildren--;
            }
            return new ResultChildUpdate { UpdateSuccess = child != null, Status = account.Status };
        }

        // the app saves the codes as typed ("code-number" for mobile and fax) and reads them back as numbers
        public UpdateTabResult SaveContact(Account account, ContactDetailsInformation info)
        {
            info.TelephoneCountryCodeID = Number(info.TelephoneCountryCode);
            info.TelephoneFull = info.TelephoneCountryCode + "-" + info.Telephone;
            info.MobilephoneCountryCodeID = Number(Part(info.MobilephoneFull, 0));
            info.Mobilephone = Part(info.MobilephoneFull, 1) ?? info.Mobilephone;
            info.FaxNumberCountryCodeID = Number(Part(info.FaxNumberFull, 0));
            info.FaxNumber = Part(info.FaxNumberFull, 1);
            account.Contact = info;
            account.ContactSaved = true;
            return new UpdateTabResult { Result = true, Status = account.Status };
        }

        // stores the photo of the applicant, the spouse or a child (a new child when its id is 0)
        public ResultImageUpload SaveImage(Account account, TypeOfID idType, int id, string base64)
        {
            var status = IsColourJpeg(base64) ? PictureStatus.UnProcessed : PictureStatus.NotValid;
            if (idType == TypeOfID.ChildID)
            {
                var child = id == 0 ? null : account.Children.FirstOrDefault(c => c.ChildID == id);
                if (child == null && id != 0)
                    return null;
                if (child == null)
                    account.Children.Add(child = new ChildInformation { ChildID = mNextChildId++, Unique = account.Unique.ToString() });
                child.Image = base64;
                child.ImageStatus = status;
                return new ResultImageUpload { ID = child.ChildID, ImageStatus = status };
            }
            var person = idType == TypeOfID.SpouseUnique ? account.Spouse : account.Applicant;
            person.Image = base64;
            person.ImageStatus = status;
            return new ResultImageUpload { ID = account.Unique, ImageStatus = status };
        }

        public bool SaveFile(Account account, string target, string fileName, string base64)
        {
            try { Convert.FromBase64String(base64 ?? ""); }
            catch (FormatException) { return false; }
            var file = new FileResults { FileName = fileName, DataBase64String = base64 };
            if (target == "a") account.ApplicantCV = file;
            else if (target == "s") account.SpouseCV = file;
            else return false;
            return true;
        }

        public bool PerformPayment(Account account)
        {
            PaymentAttempts.Add(account.Unique);
            if (PaymentsSucceed)
                account.Paid = true;
            return PaymentsSucceed;
        }

        static bool IsColourJpeg(string base64)
        {
            try
            {
                var image = ImageResult.FromMemory(Convert.FromBase64String(base64), StbImageSharp.ColorComponents.RedGreenBlue);
                for (int i = 0; i + 2 < image.Data.Length; i += 3)
                    if (image.Data[i] != image.Data[i + 1] || image.Data[i + 1] != image.Data[i + 2])
                        return true;
            }
            catch (Exception) { }
            return false;
        }

        // the photo scaled down (nearest neighbour) so that its largest side is at most maxSide, re-encoded as JPEG
        static string Thumbnail(string base64, int maxSide, out bool scaled)
        {
            scaled = false;
            if (base64 == null || maxSide <= 0)
                return base64;
            ImageResult image;
            try { image = ImageResult.FromMemory(Convert.FromBase64String(base64), StbImageSharp.ColorComponents.RedGreenBlue); }
            catch (Exception) { return base64; }
            int largest = Math.Max(image.Width, image.Height);
            if (largest <= maxSide)
                return base64;
            int w = Math.Max(1, image.Width * maxSide / largest), h = Math.Max(1, image.Height * maxSide / largest);
            var data = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    Array.Copy(image.Data, ((y * image.Height / h) * image.Width + x * image.Width / w) * 3, data, (y * w + x) * 3, 3);
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 90);
                scaled = true;
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        // RestSharp sends the local midnight as UTC: keep the day the person chose, with no time zone
        static DateTime? Day(DateTime? date, int day, int month, int year)
        {
            if (day > 0 && month > 0 && year > 0)
                return new DateTime(year, month, day);
            return date == null ? null : DateTime.SpecifyKind(date.Value, DateTimeKind.Unspecified);
        }

        static int Number(string s)
        {
            return int.TryParse(s?.Trim().TrimStart('+'), out int v) ? v : 0;
        }

        static string Part(string full, int index)
        {
            int dash = full == null ? -1 : full.IndexOf('-');
            return dash < 0 ? null : index == 0 ? full.Substring(0, dash) : full.Substring(dash + 1);
        }
    }
}
