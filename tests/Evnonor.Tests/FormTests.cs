using System;
using System.Linq;
using DalreNia.Enums;
using Evnonor.Droid;
using Evnonor.Droid.ModelEntities;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class FormTests
    {
        [Fact]
        public void ApplicantTabLoadsValidatesSavesAndShowsSpouseAndChildrenTabs()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                Assert.Equal("Ann", s.Text("txtFirstName"));
                Assert.False(s.View("txtLastName").Enabled);
                Assert.False(s.Shown("LinearLayout2") || s.Shown("LinearLayout3"));

                // under 21 on the last day of the year: the age error, and nothing saved
                SaveApplicant(s, "Married", "1 child", (DateTime.Today.Year - 21).ToString());
                Assert.Equal(Str(Resource.String.err_age_above21), s.Text("txtErrBirthDate2"));
                Assert.False(account.ApplicantSaved);

                s.Select("spinnerBirthDateYear", "1990");
                s.Tap("btnSaveApplicant");
                Assert.True(s.Until(() => s.Shown("saveBtn")));
                lock (s.Server.Store)
                {
                    Assert.Equal("Berlin", account.Applicant.BirthCity);
                    Assert.Equal(new DateTime(1990, 12, 31), account.Applicant.BirthDate);
                    Assert.Equal(2, account.Applicant.MaritalStatusID);
                    Assert.Equal(1, account.Applicant.NumChildren);
                    Assert.Equal(FormStatus.IncompleteForm, account.Status);
                }
                Assert.Equal(FormStatus.IncompleteForm, LoginModelAccess.Instance.InstanceLoginData.Status);
                Assert.True(s.Shown("LinearLayout2") && s.Shown("LinearLayout3"));
            }
        }

        [Fact]
        public void SpouseTabLoadsFillsAndSaves()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                lock (s.Server.Store)
                    account.Spouse.FirstName = "Bob";
                SaveApplicant(s, "Married", "No children");
                Assert.True(s.Until(() => s.Shown("saveBtn") && s.Text("firstName") == "Bob"));

                s.Type("lastName", "Lee");
                s.Select("spinnerGender", "Male");
                s.Select("spinnerDay", "1");
                s.Select("spinnerMonth", "May");
                s.Select("spinnerYear", "1985");
                s.Type("birthCity", "Lyon");
                s.Select("spinnerBirthCountry", "France");
                s.Select("spinnerNativityCountry", "France");
                s.Select("spinnerResidenceCountry", "Germany");
                s.Select("spinnerEducationLevel", "2");
                PickPhoto(s, "image_view", Jpeg(true));
                Assert.True(s.Until(() => s.Shown("minReviewTxt")));
                s.Tap("saveBtn");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
                lock (s.Server.Store)
                {
                    Assert.True(account.SpouseSaved);
                    Assert.Equal("Bob", account.Spouse.FirstName);
                    Assert.Equal("Lyon", account.Spouse.BirthCity);
                    Assert.Equal(new DateTime(1985, 5, 1), account.Spouse.BirthDate);
                    Assert.Equal(74, account.Spouse.BirthCountryID);
                    Assert.Equal(PictureStatus.UnProcessed, account.Spouse.ImageStatus);
                }
            }
        }
    }
}
