/*
 * Static helpers check form input (email text, text length, spinner choice, age, date and photo
 * state) and switch Android views between error, valid and neutral styling. Every helper reads the
 * shared static colour and resource-id fields below, so those need to be assigned before any check
 * runs; until then they hold zero defaults. Most validators both return the result and restyle the
 * views in the same call, so callers don't restyle separately.
 */
using Android.Provider;
using Android.Widget;
using Droid.Extensions;
using System;
using System.Net.Mail;

namespace Evnonor.Droid.Global
{
    public class FormValidation
    {
        /// <summary>
        /// Error and valid styling shared by every helper; each field ending in ResId is a drawable
        /// resource id passed to SetBackgroundResource.
        /// </summary>
        public static Android.Graphics.Color mErrColor;
        public static int mErrEditBackResId;
        public static Android.Graphics.Color mValidColor;
        public static int mValidEditBackResId;
        public static int mValidSpinnerBackResId;
        public static int mErrSpinnerBackResId;
        public static int mValidPhotoBackResId;
        public static int mErrPhotoBackResId;
        internal static int mNeutralPhotoBackResId;

        public static bool IsValidEmail(EditText txt, TextView errMsg)
        {
            string s = txt.Text;
            bool toReturn;

            if (string.IsNullOrEmpty(s))
            {
                toReturn = true;
            }
            else
            {
                try
                {
                    MailAddress address = new MailAddress(s);
                    toReturn = address.Address == s;
                }
                catch
                {
                    toReturn = false;
                }
            }
            if (!toReturn)
            {
                highlightError(txt, errMsg);
            }
            else
            {
                removeError(txt, errMsg);
            }
            return toReturn;
        }

        /// <summary>
        /// Also recolours the hint, which removeError leaves as it is; HideRequiredEditText is the
        /// helper that resets the hint colour.
        /// </summary>
        static void highlightError(EditText txt, TextView errMsg)
        {
            txt.SetTextColor(mErrColor);
            txt.SetBackgroundResource(mErrEditBackResId);
            errMsg.Visibility = Android.Views.ViewStates.Visible;
            txt.SetHintTextColor(mErrColor);

        }
        static void removeError(EditText txt, TextView errMsg)
        {
            txt.SetTextColor(mValidColor);
            txt.SetBackgroundResource(mValidEditBackResId);
            errMsg.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Both bounds are inclusive and a null maxLength means no upper limit. With minLength 2
        /// and maxLength 5, "a" (1) fails, "abc" (3) passes and "abcdef" (6) fails.
        /// </summary>
        public static bool ValidateRequiredEditText(EditText txt, int minLength, int? maxLength, TextView errMsg)
        {

            if (txt.Text.Length < minLength || (maxLength.HasValue && txt.Text.Length > maxLength))
            {
                txt.SetTextColor(mErrColor);
                txt.SetBackgroundResource(mErrEditBackResId);
                errMsg.Visibility = Android.Views.ViewStates.Visible;
                txt.SetHintTextColor(mErrColor);
                return false;
            }
            else
            {
                txt.SetTextColor(mValidColor);
                txt.SetBackgroundResource(mValidEditBackResId);
                errMsg.Visibility = Android.Views.ViewStates.Gone;
                return true;
            }


        }

        /// <summary>
        /// Restores valid styling, including the hint colour, without checking the text, which
        /// leaves the field looking neutral.
        /// </summary>
        public static void HideRequiredEditText(EditText txt, TextView errMsg)
        {

            txt.SetTextColor(mValidColor);
            txt.SetHintTextColor(mValidColor);
            txt.SetBackgroundResource(mValidEditBackResId);
            errMsg.Visibility = Android.Views.ViewStates.Gone;


        }

        /// <summary>
        /// Position 0 is treated as the unselected entry. When isFirstView is true the method
        /// returns false without touching the message, so no error appears on the first call.
        /// </summary>
        public static bool ValidateRequiredSpinner(int pos, bool isFirstView, TextView errMsg)
        {
            if (isFirstView)
            {
                return false;
            }
            if (pos == 0)
            {
                errMsg.Visibility = Android.Views.ViewStates.Visible;
                return false;
            }
            else
            {

                errMsg.Visibility = Android.Views.ViewStates.Gone;
                return true;

            }
        }
        /// <summary>
        /// Same position-0 rule as above, but the spinner's background changes as well as the
        /// message.
        /// </summary>
        public static bool ValidateRequiredSpinner(int pos, TextView mTxtErrMsg, Spinner spinner)
        {
            if (pos == 0)
            {
                ShowRequiredSpinnerError(mTxtErrMsg, spinner);
                return false;
            }
            else
            {
                HideRequiredSpinnerError(mTxtErrMsg, spinner);
                return true;
            }
        }
        /// <summary>
        /// A non-zero position passes only if every spinner in the group whose adapter is not null
        /// reports PositionSelected other than 0. With three spinners, the current one at 2 and
        /// another still at 0, the result is false. The current spinner's background is reset, but
        /// its error message stays as it was.
        /// </summary>
        public static bool ValidateRequiredSpinner(int pos, TextView mTxtErrMsg, Spinner spinner, System.Collections.Generic.List<Spinner> spinnerGroup)
        {
            if (pos == 0)
            {
                ShowRequiredSpinnerError(mTxtErrMsg, spinner);
                return false;
            }
            else
            {
                bool allInGroupSelected = true;
                for (int i = 0; i < spinnerGroup.Count; i++)
                {
                    // The explicit cast expects each adapter in the group to be an
                    // ArrayAdapterForSpinner; spinners with no adapter are skipped.
                    ArrayAdapterForSpinner adapterOfFormation = (ArrayAdapterForSpinner)spinnerGroup[i].Adapter;
                    if (adapterOfFormation != null)
                    {
                        if (adapterOfFormation.PositionSelected == 0)
                        {
                            allInGroupSelected = false;

                        }

                    }


                }
                if (!allInGroupSelected)
                {

                    spinner.SetBackgroundResource(mValidSpinnerBackResId);
                }
                else
                {
                    HideRequiredSpinnerError(mTxtErrMsg, spinner);

                }
                return allInGroupSelected;
            }
        }

        /// <summary>
        /// Passes only while the age is below 21; at 21 or over, the error is shown on the spinner.
        /// A passing result does not hide an earlier error.
        /// </summary>
        public static bool ValidateAgeUnder21(DateTime birthDate, TextView mTxtErrMsg, Spinner sp)
        {
            if (birthDate.GetAge() >= 21)
            {
                ShowRequiredSpinnerError(mTxtErrMsg, sp);
                return false;
            }
            return true;
        }

        /// <summary>
        /// An age of exactly 18 passes. A failure shows the spinner error, and a pass leaves any
        /// earlier error visible.
        /// </summary>
        public static bool ValidateAgeAbove18(DateTime birthDate, TextView mTxtErrMsg, Spinner sp)
        {
            if (birthDate.GetAge() >= 18)
            {
                return true;
            }

            ShowRequiredSpinnerError(mTxtErrMsg, sp);
            return false;
        }
        /// <summary>
        /// Same pattern with the boundary at 21, so an age of exactly 21 passes.
        /// </summary>
        public static bool ValidateAgeAbove21(DateTime birthDate, TextView mTxtErrMsg, Spinner sp)
        {
            if (birthDate.GetAge() >= 21)
            {
                return true;
            }

            ShowRequiredSpinnerError(mTxtErrMsg, sp);
            return false;
        }
        /// <summary>
        /// Overload for a plain TextView shown in place of a spinner: it recolours the text rather
        /// than the background.
        /// </summary>
        public static void ShowRequiredSpinnerError(TextView errMsg, TextView txt)
        {
            txt.SetTextColor(mErrColor);
            errMsg.Visibility = Android.Views.ViewStates.Visible;
            txt.SetTextColor(mErrColor);
        }
        public static void HideRequiredSpinnerError(TextView errMsg, TextView txt)
        {

            txt.SetTextColor(mValidColor);
            errMsg.Visibility = Android.Views.ViewStates.Gone;
            txt.SetTextColor(mValidColor);
        }
        public static void ShowRequiredSpinnerError(TextView errMsg, Spinner sp)
        {

            sp.SetBackgroundResource(mErrSpinnerBackResId);
            errMsg.Visibility = Android.Views.ViewStates.Visible;
        }
        public static void HideRequiredSpinnerError(TextView errMsg, Spinner sp)
        {
            sp.SetBackgroundResource(mValidSpinnerBackResId);
            errMsg.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// A null errTxt falls back to the image's ImageStatusMsg. The valid container's visibility
        /// is left unchanged.
        /// </summary>
        public static void ShowImageError(MyImage image, string errTxt)
        {
            image.ImageErrorContainer.Visibility = Android.Views.ViewStates.Visible;
            image.PhotoErrTxt.Text = errTxt == null ? image.ImageStatusMsg : errTxt;

            image.ImageContainer.SetBackgroundResource(mErrPhotoBackResId);
        } 
        /// <summary>
        /// Shows only the message, leaving the image border and the valid container as they were.
        /// </summary>
        public static void ShowImageMissing(MyImage image, string errTxt)
        {
            image.PhotoErrTxt.Text = errTxt == null ? image.ImageStatusMsg : errTxt;
            image.ImageErrorContainer.Visibility = Android.Views.ViewStates.Visible;
        }
        /// <summary>
        /// A null validTxt falls back to ImageStatusMsg, just as in the error helpers.
        /// </summary>
        public static void ShowImageValid(MyImage image, string validTxt)
        {

            image.ImageValidContainer.Visibility = Android.Views.ViewStates.Visible;
            image.ImageErrorContainer.Visibility = Android.Views.ViewStates.Gone;
            image.PhotoValidTxt.Text = validTxt != null ? validTxt : image.ImageStatusMsg;

            image.ImageContainer.SetBackgroundResource(mValidPhotoBackResId);
        }

        /// <summary>
        /// Hides both status containers and returns the border to the neutral background.
        /// </summary>
        public static void HideImageValidation(MyImage image)
        {
            image.ImageErrorContainer.Visibility = Android.Views.ViewStates.Gone;
            image.ImageValidContainer.Visibility = Android.Views.ViewStates.Gone;
            image.ImageContainer.SetBackgroundResource(mNeutralPhotoBackResId);
        }

        /// <summary>
        /// A null date marks the day spinner as the error. A non-null date returns true without
        /// hiding any error already shown.
        /// </summary>
        internal static bool ValidateDate(DateTime? birthDate, TextView mTxtErrBirthDate, Spinner mBirthDateDay)
        {
          if (birthDate==null)
            {
                ShowRequiredSpinnerError(mTxtErrBirthDate, mBirthDateDay);
                return false;
            }
            return true;
        }

      
       
    }

}
