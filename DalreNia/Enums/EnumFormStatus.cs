namespace DalreNia.Enums
{
    public enum FormStatus
    {
        Closed = -1,                     // We denote these not to let anyone on this form
        NewUser = 0,                     // New user 
        IncompleteForm = 1,              // new user but has started application
        CompleteForm = 2,                // Applic has completed the form, ready for moderator to check ok not ok
        ManualVerification = 3,          // Applic has completed the form, but checking must be manually done
        Photofinish = 4,                 // Just for reports
        Remarked = 5,                    // Once completed a form can be changed back for applicant to review
        Skipped = 6,                     // New user, dismissed or skipped to next step
        NotApplicableForThisDV = 7,      // General purpose - published but year is not known
        SameGender = 8,                  // married same gender
        ReadyForm = 9,                   // Form is checked and ready to be approved by Applicant.
        CompleteFormUnPaid = 10,          // just has not provided payment, can still start application once payment is made
        //Step 2 statuses
        Step2_New = 20,
        Step2_MissingMandatoryDocuments = 21,
        Step2_MandatoryDocumentsRecieved = 22,
        Step2_MissingExtraDocuments = 23,
        Step2_ExtraDocumentsReceived = 24,
        Step2_ApplicationCompleted = 29,

        //Welcome screen statuses: form incomplete
        Autosaved = 30,
        AutotriggeredEmailSent = 31,
        EmailSent = 32,
        EmailResent = 33,
        AutosavedLL = 34,
        //cancelled
        BecauseOfYourNationality = 35,
        Cancelled = 36,
        //form submitted
        Pending = 37,
        PendingLL = 38,
        Leads = 39,
        Sales_Up = 40,
        Apply_Sent = 41,
        Apply_Resent = 42,
        Visa_Info = 43,
        Eligibility_Yes = 44,
        Eligibility_No = 45,
        Critical = 46,
        //final stages: the form can no longer be changed
        Approved = 50,
        FinalDenegative = 51,
        FinalPositive = 52,
        InProcess = 53,
        Postponed = 54,
        FinalPositiveIbcPaid = 100,      // this and every status above it are final

        MissingApplicantPicture = 86           // only used for internal reporting on mobile apps and WCF website
    }
}
