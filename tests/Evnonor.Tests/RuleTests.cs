/*
 * Tests rules that sit below the screens: form validation on views built by hand, the birth date
 * spinners as a group, and Proxy calls with no login or with nothing to delete. They also cover
 * extension helpers for spinner items, ages, dates, query strings, form statuses and photo colour.
 * Views are created and validated inside RunOnUi, because they need the app's UI thread. Two tests
 * open a Session only so that the app context and its resources are there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DalreNia.Enums;
using DalreNia.ModelEntities;
using Droid.Extensions;
using Evnonor.Droid;
using Evnonor.Droid.Global;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class RuleTests
    {
        [Fact]
        public void FormValidationChecksRequiredTextEmailsAndAges()
        {
            using (new Session())
                AndroidHost.RunOnUi(() =>
                {
                    var text = new EditText(Application.Context);
                    var error = new TextView(Application.Context) { Visibility = ViewStates.Gone };
                    // The bounds 1 and 5 are what make "" fail, "12345" pass at five characters,
                    // and "123456" fail at six.
                    bool Required(string value) { text.Text = value; return FormValidation.ValidateRequiredEditText(text, 1, 5, error); }
                    bool Email(string value) { text.Text = value; return FormValidation.IsValidEmail(text, error); }

                    Assert.False(Required(""));
                    Assert.Equal(ViewStates.Visible, error.Visibility);
                    Assert.True(Required("12345"));
                    Assert.Equal(ViewStates.Gone, error.Visibility);
                    Assert.False(Required("123456"));

                    Assert.True(Email("ann@example.com"));
                    Assert.Equal(ViewStates.Gone, error.Visibility);
                    Assert.False(Email("ann@"));
                    Assert.Equal(ViewStates.Visible, error.Visibility);
                    // A display-name address with angle brackets is refused, not just a bare
                    // address with a missing domain.
                    Assert.False(Email("Ann <ann@example.com>"));
                    Assert.True(Email("")); // not required: the required check comes first

                    var year = new Spinner(Application.Context);
                    // born21 is exactly 21 years before today, and one day later is still 20, so
                    // the pair tests the boundary day.
                    var born21 = DateTime.Today.AddYears(-21);
                    Assert.True(FormValidation.ValidateAgeAbove21(born21, error, year));
                    Assert.False(FormValidation.ValidateAgeAbove21(born21.AddDays(1), error, year));
                    // The error view is reset to Gone before each call, so the later asserts show
                    // whether that call itself made it visible.
                    error.Visibility = ViewStates.Gone;
                    // ValidateAgeUnder21 is the mirror rule: it fails and shows the error at
                    // exactly 21, and passes at 20 without touching the error.
                    Assert.False(FormValidation.ValidateAgeUnder21(born21, error, year));
                    Assert.Equal(ViewStates.Visible, error.Visibility);
                    error.Visibility = ViewStates.Gone;
                    Assert.True(FormValidation.ValidateAgeUnder21(born21.AddDays(1), error, year));
                    Assert.Equal(ViewStates.Gone, error.Visibility);
                });
        }

        [Fact]
        public void BirthDateSpinnersValidateAsAGroupAndRejectDaysAMonthLacks()
        {
            using (var s = new Session())
            {
                OnTabs(s);
                s.Select("spinnerBirthDateDay", "5");
                // Going back to the DD placeholder after a real day counts as a missing part and
                // shows the error.
                s.Select("spinnerBirthDateDay", "DD");
                Assert.True(s.Shown("txtErrBirthDate"));
                // the error stays while the month and year are missing
                s.Select("spinnerBirthDateDay", "31");
                s.Select("spinnerBirthDateMonth", "February");
                Assert.True(s.Shown("txtErrBirthDate"));
                // Once all three parts are chosen the error clears, even though February 1980 has
                // no 31st. The save below is what rejects the date, with txtErrBirthDate and not
                // txtErrBirthDate2.
                s.Select("spinnerBirthDateYear", "1980");
                Assert.False(s.Shown("txtErrBirthDate"));

                s.Tap("btnSaveApplicant");
                Assert.True(s.Shown("txtErrBirthDate"));
                Assert.False(s.Shown("txtErrBirthDate2"));
            }
        }

        [Fact]
        public void ProxyAnswersNullWithNoLoginOrNoChildToDelete()
        {
            using (var s = new Session())
            {
                // Answer waits up to 5000 for the task to finish and then reads its Result.
                T Answer<T>(Task<T> task) { Assert.True(s.Until(() => task.IsCompleted, 5000)); return task.Result; }
                // With no login, both SaveChildren and InsertImage answer null instead of calling
                // the server.
                Assert.Null(Answer(Proxy.SaveChildren(new List<ChildInformation>())));
                Assert.Null(Answer(Proxy.InsertImage(TypeOfID.ApplicantUnique, 1, new byte[1], "photo.jpg", new[] { 1, 1 }, true)));
                LogIn(s, Account(s));
                // After login, deleting a null child also answers null.
                Assert.Null(Answer(Proxy.DeleteChildInformation(null)));
            }
        }

        [Fact]
        public void ExtensionsReadSpinnerItemsAgesDatesStatusesAndColours()
        {
            using (new Session())
            {
                var resources = Application.Context.Resources;
                var countries = resources.GetStringArray(Resource.Array.countries).GetSpinnerItems("Country");
                Assert.Equal("Country", countries[0].Text);
                // A placeholder given to GetSpinnerItems becomes the first item, with value "0".
                Assert.Equal("0", countries[0].Value);
                // Germany carries value 80, the same code that Steps.Account registers as the
                // birth country.
                Assert.Contains(countries, c => c.Text == "Germany" && c.Value == "80");
                var children = resources.GetStringArray(Resource.Array.children);
                // Range(2, 9) gives the values 2 to 10. With no placeholder, the array starts at
                // the item for 2, whose text is "2 children".
                Assert.Equal(Enumerable.Range(2, 9).Select(n => n.ToString()), children.GetSpinnerItems(null, 2).Select(c => c.Value));
                Assert.Equal("2 children", children.GetSpinnerItems(null, 2)[0].Text);
                Assert.Equal("Children", children.GetSpinnerItems("Children", 2)[0].Text);

                var born21 = DateTime.Today.AddYears(-21);
                Assert.Equal(21, born21.GetAge());
                Assert.Equal(20, born21.AddDays(1).GetAge());
                // GetBirthDate is an extension method, so it can be called on a null fragment, and
                // for these inputs it does not need one.
                Android.Support.V4.App.Fragment form = null;
                Assert.Equal(new DateTime(2000, 2, 29), form.GetBirthDate(29, 2, 2000));
                // 29 February exists in 2000 but not in 2001, and a day of 0 is refused in the
                // same way, with null instead of an exception.
                Assert.Null(form.GetBirthDate(29, 2, 2001));
                Assert.Null(form.GetBirthDate(0, 2, 2000));
                Assert.Equal("5", "unique=5".ToNameValueCollection()["unique"]);

                // Of the statuses checked, only complete, postponed and paid ones disable the
                // form. Incomplete, pending and missing-picture forms stay open for editing.
                Assert.False(FormStatus.IncompleteForm.GetIfToDisable());
                Assert.False(FormStatus.Pending.GetIfToDisable());
                Assert.False(FormStatus.MissingApplicantPicture.GetIfToDisable());
                Assert.True(FormStatus.CompleteForm.GetIfToDisable());
                Assert.True(FormStatus.Postponed.GetIfToDisable());
                Assert.True(FormStatus.FinalPositiveIbcPaid.GetIfToDisable());

                var colour = BitmapFactory.DecodeFile(Jpeg(true), null);
                var grey = BitmapFactory.DecodeFile(Jpeg(false), null);
                // With the threshold 80, the colour picture passes as colour, and the grey one
                // passes only as grey.
                Assert.True(colour.IsColor(ColorCheckType.Color, 80));
                Assert.False(grey.IsColor(ColorCheckType.Color, 80));
                Assert.True(grey.IsColor(ColorCheckType.Gray, 80));
            }
        }
    }
}
