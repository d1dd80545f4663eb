/*
 * Helpers for an Android app's form screens, device queries and data conversion. Spinners are
 * filled from string-array resources whose entries hold display text and a value joined by "{,}".
 * The GetSpinnerItems overloads parse these entries into SpinnerItem lists, and an
 * ArrayAdapterForSpinner wraps each list. The getter, validation and selection helpers later cast
 * the spinner's Adapter back to ArrayAdapterForSpinner and read its Items and PositionSelected, so
 * one of the Init calls must run first. Validation helpers store true or false in each view's Tag,
 * and ScrollToFirstError reads those Tags to find the first failed field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using RestSharp;
using DalreNia.ModelEntities;
using System.Collections.Specialized;
using DalreNia.LogError;
using Evnonor.Droid;
using Evnonor.Droid.Global;
using DalreNia.Enums;
using System.Runtime.CompilerServices;


namespace Droid.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Hides the soft keyboard using the window token of whichever view has focus. It does
        /// nothing when the activity is null or nothing is focused. Exceptions are logged, not
        /// rethrown, so callers such as the spinner focus handler are not interrupted.
        /// </summary>
        public static void Closekeyboard(this Activity context)
        {
            try
            {

                // HideSoftInputFromWindow needs the window token of a focused view, so both null
                // checks must pass first.
                if (context != null && context.CurrentFocus != null)
                {
                    var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(context.CurrentFocus.WindowToken, 0);
                }
            }
            catch (Exception ex)
            {
                Proxy.LogError(new LogEntryNet() { ProcessName = "Evnonor app", Title = "Extensions Closekeyboard", Message = ex.Message, ExtendedProperties = new Dictionary<string, object> { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } });
            }
        }
        /// <summary>
        /// Return the current top position of the specified view.
        /// A valid top position must be used in the Scroll method of ScrollView.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static int GetYPosition(this Android.Views.View view)
        {
            // Tries three sources in turn: the layout Top relative to the parent, then the top of
            // the visible rectangle in global coordinates, then the screen Y. A value of 0 counts
            // as unknown, so a view that really sits at its parent's top also falls through. For
            // example, with Top 0 and no visible area, the rectangle top stays 0 and the screen
            // location decides the result.
            if (view.Top > 0)
                return view.Top;
            else
            {
                var OutChildRect = new Rect();
                view.GetGlobalVisibleRect(OutChildRect);
                int rectTop = OutChildRect.Top;
                if (rectTop > 0)
                    return rectTop;
                else
                {
                    int[] vLocation = new int[2];
                    view.GetLocationOnScreen(vLocation);
                    // GetLocationOnScreen fills index 0 with X and index 1 with Y.
                    return vLocation[1];
                }
            }
        }

        /// <summary>
        /// Shows a dialog_SignUp fragment through the activity's FragmentManager. Passing the
        /// transaction lets Show add and commit it under the tag "dialog fragment".
        /// </summary>
        public static void ShowAlert(this Activity context, string title, string content)
        {
            var transaction = context.FragmentManager.BeginTransaction();
            var dialogFragment = new dialog_SignUp(title, content);
            dialogFragment.Show(transaction, "dialog fragment");
        }



        /// <summary>
        /// This extensions was created to avoid bugs with the CrossCurrentActivity implementation
        /// that catch the tempores current activity.
        /// </summary>
        /// <param name="fr"></param>
        public static void ClearFocus(this Android.Support.V4.App.Fragment fr)
        {
            // fr.Activity is null when the fragment is not attached, and the CurrentFocus access
            // then throws NullReferenceException.
            var view = fr.Activity.CurrentFocus;
            if (view != null)
            {
                view.ClearFocus();
                // When the focused view is a container, its focused child is cleared too, so focus
                // does not stay inside it.
                if (view is ViewGroup && ((ViewGroup)view).FocusedChild != null)
                    ((ViewGroup)view).FocusedChild.ClearFocus();
            }
        }



        /// <summary>
        /// Adds an ItemSelected handler to the birth-country spinner. When the user picks a country
        /// found in the map and the nativity spinner still reads 0, the handler preselects the
        /// mapped nativity. Each call adds one more handler, so calling it twice runs the logic
        /// twice per selection.
        /// </summary>
        public static void SyncSpinnerNativityAndBirthCountry(this Android.Widget.Spinner spinnerBirthCountry, Android.Widget.Spinner spinnerNativity)
        {
            // Keys and values are the integer forms of spinner item Values, matching what
            // GetValueSpinner parses. They are not positions.
            var relCountryNativity = new Dictionary<int, int>();//KEY:SPINNER_BIRTHCOUNTRY_VALUE , VALUE: SPINNER NATIVITY VALUE

            relCountryNativity[251] = 58; //Usa
            relCountryNativity[252] = 95;//other
            relCountryNativity[182] = 150;//puerto rico

            spinnerBirthCountry.ItemSelected += (sender, e) =>
            {
                // Position 0 is the prompt row, so choosing it never changes the nativity spinner.
                if (e.Position > 0)//work with a valid position
                {
                    var nativity = GetValueSpinner(spinnerNativity);
                    // A choice the user already made on the nativity spinner is kept. A null
                    // result, from an out-of-range position or a non-numeric value, is not equal
                    // to 0, so it also leaves the spinner alone.
                    if (nativity == 0) //only work if spinnner is in 0
                    {
                        var country = GetValueSpinner(spinnerBirthCountry);
                        if (country != null && relCountryNativity.ContainsKey(country.Value))
                        {
                            // InitSpinnerValue selects by the item's Value string, not by
                            // position.
                            spinnerNativity.InitSpinnerValue(relCountryNativity[country.Value]);
                        }
                    }

                }
            };
        }
        /// <summary>
        /// Init spinner with a array and promptid(first value)
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="context"></param>
        /// <param name="arrayId"></param>
        /// <param name="disableMode"></param>
        /// <param name="promptId"></param>
        public static void InitSpinner2(this Android.Widget.Spinner spinner, TextView errMsg, int arrayId, Activity context, bool disableMode = false, int? promptId = null)
        {
            string prompt = null;
            if (promptId != null)
                prompt = context.Resources.GetString(promptId.Value);

            var countries = context.Resources.GetStringArray(arrayId);

            var countryItems = GetSpinnerItems(countries, prompt);
            errMsg.Typeface = FontsAccess.MainFont;
            var spinnerCountryArrayAdapter = new ArrayAdapterForSpinner(countryItems, context, spinner, errMsg, disableMode, true);
            spinner.Adapter = spinnerCountryArrayAdapter;

            if (disableMode)
                spinner.DisableSpinner();
            else
                spinner.InitSpinnerFocus(context);

        }

        /// <summary>
        /// Each entry is split on "{,}": the part before becomes Text and the part after becomes
        /// Value. For example, "Yes{,}1" gives Text "Yes" and Value "1". An entry without the
        /// separator has only one part, so itemArray[1] throws IndexOutOfRangeException. Any third
        /// part is ignored. A non-empty prompt overwrites the first item's text, and with an empty
        /// array that indexing throws.
        /// </summary>
        public static List<SpinnerItem> GetSpinnerItems(this string[] arr, string prompt)
        {
            List<SpinnerItem> spinnerItems = new List<SpinnerItem>();
            string[] separators = { "{,}" };
            for (int i = 0; i < arr.Length; i++)
            {
                string[] itemArray = arr[i].Split(separators, StringSplitOptions.None);
                spinnerItems.Add(new SpinnerItem { Value = itemArray[1], Text = itemArray[0] });
            }
            if (!string.IsNullOrEmpty(prompt))
                spinnerItems[0].Text = prompt;

            return spinnerItems;
        }
        /// <summary>
        /// Filter by value
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="prompt"></param>
        /// <returns></returns>
        public static List<SpinnerItem> GetSpinnerItems(this string[] arr, string prompt, int filterLess)
        {
            List<SpinnerItem> spinnerItems = new List<SpinnerItem>();
            string[] separators = { "{,}" };
            for (int i = 0; i < arr.Length; i++)
            {
                string[] itemArray = arr[i].Split(separators, StringSplitOptions.None);
                int value = -1;
                if (int.TryParse(itemArray[1], out value) && value >= filterLess)
                    spinnerItems.Add(new SpinnerItem { Value = itemArray[1], Text = itemArray[0] });
            }
            if (!string.IsNullOrEmpty(prompt))
                spinnerItems[0].Text = prompt;

            return spinnerItems;
        }

        /// <summary>
        /// Init spinner with prompt and text and convert a new one array with filter from age
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="errMsg"></param>
        /// <param name="promptId"></param>
        /// <param name="fromAge"></param>
        /// <param name="fr"></param>
        /// <param name="disableMode"></param>
        public static void InitSpinnerFromAge(this Android.Widget.Spinner spinner, TextView errMsg, int promptId, int fromAge, Android.Support.V4.App.Fragment fr, bool disableMode, List<Android.Widget.Spinner> list)
        {
            // The list starts with a placeholder whose Value is "0", which GetValueSpinner reads
            // as 0.
            List<SpinnerItem> spinnerItems = new List<SpinnerItem>();
            spinnerItems.Add(new SpinnerItem { Value = "0", Text = "YYYY" });
            // With fromAge 18, the newest year offered is eighteen below the current year,
            // followed by every year down to 1901 inclusive. If that start is below 1901, the loop
            // adds nothing and only the placeholder remains.
            var yearsStart = DateTime.Now.Year - fromAge;
            for (int i = yearsStart; i >= 1901; i--)
            {
                spinnerItems.Add(new SpinnerItem { Value = i.ToString(), Text = i.ToString() });
            }
            errMsg.Typeface = FontsAccess.MainFont;
            // Items and font are prepared before this check. A detached fragment returns here with
            // the spinner's adapter left unchanged, so helpers that cast Adapter see whatever was
            // set before.
            if (!fr.IsAdded)
                return;
            // This adapter constructor takes the list of grouped spinners instead of a required
            // flag.
            var spinnerCountryArrayAdapter = new ArrayAdapterForSpinner(spinnerItems, fr.Activity, spinner, errMsg, list, disableMode);
            spinner.Adapter = spinnerCountryArrayAdapter;

            if (disableMode)
                spinner.DisableSpinner();
            else if (fr.IsAdded)
                spinner.InitSpinnerFocus(fr.Activity);
        }

        /// <summary>
        /// Get the string value of item selected in the spinner, get the text value (ANOTHER)
        /// </summary>
        /// <param name="sp"></param>
        /// <returns></returns>
        public static string GetValueSpinner2(this Android.Widget.Spinner sp)
        {
            // Returns the Value string at the selected position without parsing it. Position 0,
            // the prompt, is included, unlike GetValueSpinnerStr. A negative PositionSelected
            // passes the count check and then throws from the list indexer.
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;
            if (adapter.Items.Count > adapter.PositionSelected)
                return adapter.Items[adapter.PositionSelected].Value;
            else
                return null;
        }

        /// <summary>
        /// Get value in NULLABLE int
        /// </summary>
        /// <param name="sp"></param>
        /// <returns></returns>
        public static int? GetValueSpinner(this Android.Widget.Spinner sp)
        {
            // Returns null and logs an entry when the position is outside the item list or its
            // Value is not an integer. The prompt row returns whatever its Value parses to, such
            // as 0 for the year placeholder.
            int value = 0;
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;
            if (adapter.PositionSelected < 0 || adapter.PositionSelected >= adapter.Items.Count)
            {
                Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions GetValueSpinner", Message = "Can not get value of the position: " + adapter.PositionSelected });
                return null;
            }
            var converted = int.TryParse(adapter.Items[adapter.PositionSelected].Value, out value);
            if (converted)
                return value;
            else
            {
                Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions GetValueSpinner", Message = "Can not convert to int: " + adapter.Items[adapter.PositionSelected].Value });
                return null;
            }
        }
        public static string GetValueSpinnerStr(this Android.Widget.Spinner sp)
        {
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;
            // The lower bound of 1 excludes the prompt row, so this returns null until the user
            // picks a real item.
            if (adapter.PositionSelected > 0 && adapter.PositionSelected < adapter.Items.Count)
                return adapter.Items[adapter.PositionSelected].Value;
            else
                return null;
        }

        /// <summary>
        /// Runs the required check through FormValidation, choosing the group overload when the
        /// adapter holds a SpinnerGroup. The Tag it sets is what ScrollToFirstError reads. An
        /// integer is returned only when validation passes and the Value parses. A valid but
        /// non-numeric Value is logged, still sets Tag to true, and returns null.
        /// </summary>
        public static int? ValidateSpinner(this Android.Widget.Spinner sp, TextView errTxt)
        {
            int? value = null;
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;

            var spinners = adapter.SpinnerGroup;
            bool isValid = false;
            if (spinners != null)
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp, spinners);
            else
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp);

            if (isValid)
            {
                int d = 0;
                var converted = int.TryParse(adapter.Items[adapter.PositionSelected].Value, out d);
                if (converted)
                    value = d;
                else
                    Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions ValidateSpinner", Message = "Can not convert to int: " + adapter.Items[adapter.PositionSelected].Value });

                sp.Tag = true;//is ok
            }
            else
                sp.Tag = false;//it is not ok
            return value;
        }
        /// <summary>
        /// Same validation as ValidateSpinner, but returns the raw Value string and never sets Tag.
        /// Spinners checked only this way are therefore invisible to ScrollToFirstError.
        /// </summary>
        public static string ValidateSpinnerStr(this Android.Widget.Spinner sp, TextView errTxt)
        {
            string value = null;
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;
            var spinners = adapter.SpinnerGroup;
            bool isValid = false;
            if (spinners != null)
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp, spinners);
            else
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp);
            if (isValid)
                value = adapter.Items[adapter.PositionSelected].Value;
            else
                return null;
            return value;
        }
        /// <summary>
        /// String counterpart of ValidateSpinner: it returns the Value without parsing and records
        /// the result in Tag for ScrollToFirstError.
        /// </summary>
        public static string ValidateSpinner2(this Android.Widget.Spinner sp, TextView errTxt)
        {
            string value = null;
            var adapter = (ArrayAdapterForSpinner)sp.Adapter;
            var spinners = adapter.SpinnerGroup;
            bool isValid = false;
            if (spinners != null)
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp, spinners);
            else
                isValid = FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, errTxt, sp);
            if (isValid)
            {
                value = adapter.Items[adapter.PositionSelected].Value;
                sp.Tag = true;//it is ok
            }
            else
                sp.Tag = false;//it is not ok
            return value;
        }

        /// <summary>
        /// Move scroll of a ScrollView to first view validation that is not ok
        /// 
        /// </summary>
        /// <param name="scrollView"></param>
        /// <param name="allViews"></param>
        public static void ScrollToFirstError(this Android.Widget.ScrollView scrollView, List<Android.Views.View> allViews)
        {
            // Walks the views in list order and acts on the first one whose Tag is false, so list
            // order decides which error wins. Views with a null Tag are skipped. A non-bool Tag
            // throws on the unboxing cast.
            for (int i = 0; i < allViews.Count; i++)
            {
                if (allViews[i].Tag != null && !(bool)allViews[i].Tag)//it is not ok
                {
                    // Scrolls to Top, or to the top of the global visible rectangle when Top is 0.
                    // Unlike GetYPosition, there is no screen-location fallback here.
                    if (allViews[i].Top > 0)
                        scrollView.SmoothScrollTo(0, allViews[i].Top);
                    else
                    {
                        var OutChildRect = new Rect();
                        allViews[i].GetGlobalVisibleRect(OutChildRect);
                        int rectTop = OutChildRect.Top;
                        scrollView.SmoothScrollTo(0, rectTop);
                    }
                    // RequestFocus moves focus without a touch, so InitSpinnerFocus's touch flag
                    // stays false and the dropdown does not open.
                    allViews[i].RequestFocus();
                    break;
                }
            }
        }

        public static void ShowSimpleAlert(this Activity context, string message)
        {
            // Builds a dialog with a message and a single OK button. AlertDialog dismisses itself
            // when a button is pressed; the handler then disposes the builder.
            var builder = new AlertDialog.Builder(context);
            builder.SetMessage(message);
            builder.SetCancelable(false); // disallow cancel of AlertDialog on click of back button and outside touch
            builder.SetPositiveButton("OK", (sender, args) =>
            {
                builder.Dispose();
            }); // button for the OK option of AlertDialog
            builder.Show();
        }

        /// <summary>
        /// Init text of validation in transparent, init as required field
        /// </summary>
        /// <param name="editTxt"></param>
        /// <param name="errMsg"></param>
        public static void InitEditText(this EditText editTxt, TextView errMsg, bool isRequired = true, bool disableMode = false, string initialValue = null)
        {
            // Applies the font to both views. When the field is required and enabled, every text
            // change re-runs the required check against errMsg.
            editTxt.Typeface = FontsAccess.MainFont;
            if (!disableMode & isRequired)
                editTxt.TextChanged += (sender, e) =>
               {
                   FormValidation.ValidateRequiredEditText(editTxt, 1, null, errMsg);
               };
            if (disableMode)
                editTxt.DisableEditText();
            errMsg.Typeface = FontsAccess.MainFont;
            // The handler is attached before Text is set, and setting Text raises TextChanged. A
            // required, enabled field with an initial value is therefore validated at once.
            if (!string.IsNullOrEmpty(initialValue))
                editTxt.Text = initialValue;
        }

        /// <summary>
        /// Init value that should be selected in spinner
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="value"></param>
        public static void InitSpinnerValue(this Android.Widget.Spinner spinner, int value)
        {
            // Selects the first item whose Value equals the number's string form. A negative value
            // selects position 0. When no item matches, FindIndex returns -1, and that -1 is what
            // SetSelection receives.
            var adapter = (ArrayAdapterForSpinner)spinner.Adapter;
            var selected = 0;
            if (value >= 0)
                selected = adapter.Items.FindIndex(i => i.Value == value.ToString());
            spinner.SetSelection(selected);
        }

        public static int? GetSpinnerValueFromPosition(this Android.Widget.Spinner spinner, int position)
        {
            // Parses the Value at an arbitrary position. An out-of-range position returns null
            // silently, while a non-numeric Value is logged and also returns null.
            var adapter = (ArrayAdapterForSpinner)spinner.Adapter;

            if (position >= 0 && adapter.Items.Count > position)
            {
                var str = adapter.Items[position].Value;
                int val;
                var converted = int.TryParse(str, out val);
                if (converted)
                    return val;
                else
                {
                    Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions GetValueSpinner", Message = "Can not convert to int: " + str });
                    return null;
                }
            }
            else
                return null;
        }

        public static void SyncEditTextWithSpinner(this Android.Widget.Spinner spinner, EditText text)
        {
            // On every selection, once the spinner's Tag is true, copies the selected numeric
            // value into the EditText. A null or negative value clears it: "3" writes "3", and
            // "-1" writes an empty string. Tag must already hold a bool when the first event
            // fires, or the cast throws. InitSpinnerValueWithRepetition sets it to true.
            spinner.ItemSelected += (sender, e) =>
            {
                var isInitialized = (bool)((Android.Widget.Spinner)sender).Tag;
                if (isInitialized)
                {
                    int? val = GetSpinnerValueFromPosition(spinner, e.Position);
                    if (val != null && val > -1)
                        text.Text = val.ToString();
                    else
                        text.Text = "";
                }
            };
        }

        public static void InitSpinnerValueWithRepetition(this Android.Widget.Spinner spinner, int value)
        {
            // Selects the value only when exactly one item has it. With Values "1", "1" and "2",
            // asking for 1 finds two matches and leaves the selection unchanged, while asking for
            // 2 selects that item.
            var adapter = (ArrayAdapterForSpinner)spinner.Adapter;
            var selected = 0;
            if (value >= 0)
            {
                var repeated = adapter.Items.Select(i => i.Value).Where(i => i == value.ToString()).ToList();
                if (repeated.Count == 1)
                {
                    selected = adapter.Items.FindIndex(i => i.Value == value.ToString());
                    spinner.SetSelection(selected);
                }
            }
            // Always marks the spinner as initialized, even when nothing was selected. This is the
            // flag that turns on SyncEditTextWithSpinner's updates.
            spinner.Tag = true;
        }
        /// <summary>
        /// Fragment variant without a prompt. It reads from the fragment's resources and passes
        /// required as true to the adapter.
        /// </summary>
        public static void InitSpinner(this Android.Widget.Spinner spinner, TextView errMsg, int arrayId, Android.Support.V4.App.Fragment context, bool disableMode)
        {
            var arrayItems = context.Resources.GetStringArray(arrayId);
            var spinItems = GetSpinnerItems(arrayItems);
            errMsg.Typeface = FontsAccess.MainFont;
            if (!context.IsAdded)
                return;
            var arrayAdapterSpinner = new ArrayAdapterForSpinner(spinItems, context.Activity, spinner, errMsg, disableMode, true);
            spinner.Adapter = arrayAdapterSpinner;

            if (disableMode)
                spinner.DisableSpinner();
            else if (context.IsAdded)
                spinner.InitSpinnerFocus(context.Activity);
        }
        /// <summary>
        /// Init spinner with prompt and text
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="errMsg"></param>
        /// <param name="arrayId"></param>
        /// <param name="fr"></param>
        /// <param name="disableMode"></param>
        public static void InitSpinner(this Android.Widget.Spinner spinner, TextView errMsg, int arrayId, bool disableMode, Android.Support.V4.App.Fragment fr, bool required = true, int? resPrompt = null)
        {
            // Fragment.Resources throws when the fragment is not attached, so this line runs
            // before the IsAdded guard below can help.
            var arrayItems = fr.Resources.GetStringArray(arrayId);
            var spinItems = GetSpinnerItems(arrayItems);
            // The prompt replaces the first item's text only while the fragment is attached,
            // because it is read through fr.Activity.
            if (resPrompt != null && fr.IsAdded)
                spinItems[0].Text = fr.Activity.GetString(resPrompt.Value);
            errMsg.Typeface = FontsAccess.MainFont;
            if (!fr.IsAdded)
                return;
            var arrayAdapterSpinner = new ArrayAdapterForSpinner(spinItems, fr.Activity, spinner, errMsg, disableMode, required);
            spinner.Adapter = arrayAdapterSpinner;

            if (disableMode)
                spinner.DisableSpinner();
            else if (fr.IsAdded)
                spinner.InitSpinnerFocus(fr.Activity);
        }

        /// <summary>
        /// Init spinner with prompt and text
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="errMsg"></param>
        /// <param name="arrayId"></param>
        /// <param name="fr"></param>
        /// <param name="disableMode"></param>
        public static void InitSpinnerFilterLess(this Android.Widget.Spinner spinner, TextView errMsg, int arrayId, bool disableMode, Android.Support.V4.App.Fragment fr, bool required, int filterLess)
        {
            var arrayItems = fr.Resources.GetStringArray(arrayId);
            // Items below filterLess, and any non-numeric ones, are dropped, and no prompt text is
            // applied. The adapter gets false in the slot other overloads use for required.
            var spinItems = arrayItems.GetSpinnerItems(null, filterLess);
            errMsg.Typeface = FontsAccess.MainFont;
            if (!fr.IsAdded)
                return;
            var arrayAdapterSpinner = new ArrayAdapterForSpinner(spinItems, fr.Activity, spinner, errMsg, disableMode, false);
            spinner.Adapter = arrayAdapterSpinner;

            if (disableMode)
                spinner.DisableSpinner();
            else if (fr.IsAdded)
                spinner.InitSpinnerFocus(fr.Activity);
        }

        /// <summary>
        /// Makes the spinner focusable in touch mode, so a tap first moves focus to it. The two
        /// handlers share flagTouch. The dropdown opens only when focus is gained right after a
        /// touch, not when focus arrives through keyboard navigation or RequestFocus. Each call
        /// adds another pair of handlers.
        /// </summary>
        private static void InitSpinnerFocus(this Android.Widget.Spinner spinner, Activity context)
        {
            spinner.Focusable = true;
            spinner.FocusableInTouchMode = true;
            var flagTouch = false;
            spinner.Touch += (s, e) =>
            {
                // Leaving Handled false lets the spinner's own touch handling still run.
                e.Handled = false; // Allows the Spinner to be tapped as Normal.
                flagTouch = true;
            };
            spinner.FocusChange += (s, e) =>
            {
                // Enabled is checked so a spinner switched off by DisableSpinner never opens. The
                // flag is reset so a later non-touch focus change does not reopen it.
                if (flagTouch && spinner.HasFocus && spinner.Enabled)
                {
                    spinner.PerformClick();
                    flagTouch = false;
                    context.Closekeyboard();
                }
            };
        }

        public static void DisableSpinner(this Android.Widget.Spinner spinner)
        {
            // Swaps in a grey-line background and disables the spinner. Disabling also blocks the
            // FocusChange branch in InitSpinnerFocus.
            spinner.SetBackgroundResource(Resource.Drawable.gray_line);
            spinner.Enabled = false;
        }

        public static void DisableEditText(this Android.Widget.EditText editText)
        {
            // Greys out the field with a different background and a fixed text colour, and
            // disables input.
            editText.SetBackgroundResource(Resource.Drawable.gray_texbox);
            editText.Enabled = false;
            editText.SetTextColor(Android.Graphics.Color.ParseColor("#8a8989"));
        }

        /// <summary>
        /// A FocusChange handler meant to be attached directly. It expects the spinner's Tag to
        /// hold the Activity, and the cast throws if Tag holds something else, such as the bool
        /// flags set elsewhere. It opens the dropdown on any focus gain, with no touch check.
        /// </summary>
        public static void DropDownFocusChanged(object sender, EventArgs e)
        {
            var spinner = (Android.Widget.Spinner)sender;
            var context = (Activity)spinner.Tag;
            if (spinner.HasFocus)
            {
                spinner.PerformClick();
                context.Closekeyboard();
            }
        }

        /// <summary>
        /// Init a spinner that is part of a group of spinner, the list contain all spinners in the group
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="errMsg"></param>
        /// <param name="arrayId"></param>
        /// <param name="list"></param>
        /// <param name="disableMode"></param>
        /// <param name="fr"></param>
        public static void InitSpinnerGroup(this Android.Widget.Spinner spinner, TextView errMsg, int arrayId, List<Spinner> list, bool disableMode, Android.Support.V4.App.Fragment fr)
        {
            var arrayItems = fr.Resources.GetStringArray(arrayId);
            var spinItems = GetSpinnerItems(arrayItems);
            errMsg.Typeface = FontsAccess.MainFont;
            if (!fr.IsAdded)
                return;
            var arrayAdapterSpinner = new ArrayAdapterForSpinner(spinItems, fr.Activity, spinner, errMsg, list, disableMode);
            spinner.Adapter = arrayAdapterSpinner;

            if (disableMode)
                spinner.DisableSpinner();
            else if (fr.IsAdded)
                spinner.InitSpinnerFocus(fr.Activity);
        }

        /// <summary>
        /// Plain parser used by the InitSpinner overloads. It applies the same "{,}" split rule and
        /// exception as the prompt overload, but applies no prompt.
        /// </summary>
        public static List<SpinnerItem> GetSpinnerItems(this string[] arr)
        {
            List<SpinnerItem> spinnerItems = new List<SpinnerItem>();
            string[] separators = { "{,}" };

            for (int i = 0; i < arr.Length; i++)
            {
                string[] itemArray = arr[i].Split(separators, StringSplitOptions.None);
                spinnerItems.Add(new SpinnerItem { Value = itemArray[1], Text = itemArray[0] });
            }
            return spinnerItems;
        }

        /// <summary>
        /// Get current memory of the activity that execute it
        /// </summary>
        /// <param name="context"></param>
        public static float GetMemory(this Activity context)
        {
            // Returns roughly how many MiB the heap can still grow: maximum minus used, where used
            // is total minus free. Each figure is truncated by integer division by 1048576. For
            // example, a 256 MiB maximum, 64 MiB total and 16 MiB free give 256 - 48 = 208,
            // returned as a float.
            Java.Lang.Runtime rt = Java.Lang.Runtime.GetRuntime();
            long usedMB = (rt.TotalMemory() - rt.FreeMemory()) / 1048576L;
            long maxMB = rt.MaxMemory() / 1048576L;
            var res = maxMB - usedMB;
            return res;
        }
        public static long GetAvailableSpaceInBytes(this Activity context)
        {
            // The -1 starting value is always overwritten by the StatFs reading of the external
            // storage directory.
            long availableSpace = -1L;
            StatFs stat = new StatFs(Android.OS.Environment.ExternalStorageDirectory.Path);
            availableSpace = stat.AvailableBytes;
            return availableSpace;
        }

        public static long GetAvailableSpaceInMegaBytes(this Activity context)
        {
            long KILO = 1024;
            // MEGA is 1048576. Integer division truncates, so 1,572,864 available bytes report as
            // 1.
            long MEGA = KILO * KILO;
            long availableSpace = -1L;
            StatFs stat = new StatFs(Android.OS.Environment.ExternalStorageDirectory.Path);
            availableSpace = stat.AvailableBytes;
            return availableSpace / MEGA;
        }

        public static int GetMemoryClass(this Activity context)
        {
            // MemoryClass is the per-app heap limit in megabytes reported by ActivityManager.
            ActivityManager am = (ActivityManager)context.ApplicationContext.GetSystemService(Context.ActivityService);
            int mc = am.MemoryClass;
            return mc;
        }

        public static string GetMimeType(this Android.Net.Uri uri, Activity context)
        {
            string mimeType = null;
            // For content URIs the MIME type comes from the ContentResolver. For anything else, it
            // comes from the file extension found in the URI string. A URI with a null Scheme
            // throws on Equals.
            if (uri.Scheme.Equals(Android.Content.ContentResolver.SchemeContent))
            {
                ContentResolver cr = context.ContentResolver;
                mimeType = cr.GetType(uri);
            }
            else
            {
                string fileExtension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
                mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension.ToLower());
            }
            return mimeType;

        }
        public static string GetPathToImageV2(this Activity context, Android.Net.Uri uri)
        {
            try
            {
                // Works only from KitKat on; older versions return null. It resolves a document
                // URI to a file path through the "_data" column. It first reads an id from the
                // URI's own row, then looks up the downloads or media provider, then falls back to
                // a MediaStore images lookup. Any exception is logged and null is returned.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    string imageId = "";
                    using (ICursor cursor = context.ContentResolver.Query(uri, null, null, null, null))
                    {
                        // An empty cursor leaves imageId empty, and the method returns null just
                        // below.
                        cursor.MoveToFirst();
                        if (cursor.Count > 0)
                        {
                            string str = cursor.GetString(0);
                            // Keeps the text after the last colon of the first column. For
                            // example, "image:42" gives "42", and text without a colon is kept
                            // whole.
                            imageId = str.Substring(str.LastIndexOf(":") + 1);
                        }
                    }
                    if (string.IsNullOrEmpty(imageId))
                        return null;
                    string filePath = null;
                    //first get path to downloads
                    if (isDownloadsDocument(uri))
                    {
                        // long.Parse throws on a non-numeric id; the outer catch logs it and
                        // returns null.
                        Android.Net.Uri uriTemp = Android.Content.ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), long.Parse(imageId));
                        string column = "_data";
                        string[] projection = { column };

                        using (ICursor cursor = context.ContentResolver.Query(uriTemp, projection, null, null,
                            null))
                        {
                            // An empty or null cursor returns with filePath still null.
                            if (cursor == null || cursor.Count == 0)
                                return filePath;
                            cursor.MoveToFirst();
                            int index = cursor.GetColumnIndexOrThrow(column);
                            filePath = cursor.GetString(index);
                        }
                    }
                    // get path to document in other device apps
                    else if (isMediaDocument(uri))
                    {
                        Android.Net.Uri contentUri = Android.Provider.MediaStore.Images.Media.ExternalContentUri;
                        string selectionTemp = "_id=?";
                        string[] selectionArgsTemp = { imageId };
                        string column = "_data";
                        string[] projectionTemp = { column };

                        using (ICursor cursor = context.ContentResolver.Query(contentUri,
                            projectionTemp, selectionTemp, selectionArgsTemp, null))
                        {
                            if (cursor == null || cursor.Count == 0)
                                return filePath;
                            cursor.MoveToFirst();
                            int index = cursor.GetColumnIndexOrThrow(column);
                            filePath = cursor.GetString(index);
                        }
                    }

                    // Runs when neither branch produced a path, including URIs from any other
                    // authority. It treats imageId as an image _id in external MediaStore.
                    if (filePath == null)
                    {
                        string selection = "_id =? ";
                        using (ICursor cursor = context.ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { imageId }, null))
                        {
                            if (cursor == null || cursor.Count == 0)
                                return filePath;
                            int columnIndex = cursor.GetColumnIndexOrThrow("_data");
                            cursor.MoveToFirst();
                            filePath = cursor.GetString(columnIndex);
                        }
                    }

                    string filenameFile = null;
                    var filedata = uri.GetFileData(context);
                    if (filedata != null)
                        filenameFile = filedata.Name;
                    // Takes the file-name part of the resolved path and compares it with the URI's
                    // display name. A path ending "IMG_1.jpg" with display name "IMG_2.jpg"
                    // becomes null, while matching names keep the path. If either name cannot be
                    // read, the path is returned unchecked.
                    if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(filenameFile)
                        && !string.IsNullOrEmpty(System.IO.Path.GetFileName(filePath))
                        && System.IO.Path.GetFileName(filePath) != filenameFile)
                        filePath = null;
                    //validate that the file is the same as selected on origin!!!
                    //if we do not do this we take another photo or another file created on the phone in ANDROID 6.0
                    return filePath;
                }
                else
                    return null;


            }
            catch (Exception ex)
            {
                Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions GetPathToImageV2", Message = ex.Message, ExtendedProperties = new Dictionary<string, object> { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } });
                return null;
            }

        }


        public static bool isDownloadsDocument(Android.Net.Uri uri)
        {
            // Calling Equals on the constant means a null Authority returns false instead of
            // throwing.
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool isMediaDocument(Android.Net.Uri uri)
        {
            // Also accepts the plain "media" authority, so those URIs take the media lookup branch
            // in GetPathToImageV2.
            return "com.android.providers.media.documents".Equals(uri.Authority)
                    || "media".Equals(uri.Authority);
        }

        public static FileData GetFileData(this Android.Net.Uri uri, Activity context)
        {
            try
            {
                // Reads the display name and size from the first row. A missing column has index
                // -1, and reading it throws, as does a null cursor. Both are caught, logged, and
                // return null, which GetPathToImageV2 treats as an unknown name.
                using (ICursor cursor = context.ContentResolver.Query(uri, null, null, null, null))
                {
                    int nameIndex = cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName);
                    int sizeIndex = cursor.GetColumnIndex(MediaStore.MediaColumns.Size);

                    cursor.MoveToFirst();
                    var fileData = new FileData();
                    fileData.Name = cursor.GetString(nameIndex);
                    fileData.Size = cursor.GetLong(sizeIndex);
                    return fileData;
                }
            }
            catch (Exception ex)
            {
                Proxy.LogError(new LogEntryNet { ProcessName = "Evnonor app", Title = "Extensions GetFileData", Message = ex.Message, ExtendedProperties = new Dictionary<string, object> { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } });
                return null;
            }

        }

        public static bool IsOnline(this Activity context)
        {
            // From Lollipop on, returns whether an active network exists and is connected. On
            // older versions it returns true without checking.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Android.Net.ConnectivityManager cm = (Android.Net.ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                Android.Net.NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
                if (activeNetwork == null)
                    return false;
                return activeNetwork != null && activeNetwork.IsConnected;
            }
            else
                return true;



        }

        public static void SaveLoginModel(this Activity context, LoginEvnonorModel model)
        {
            // Uses the application context rather than the activity passed in. The model is stored
            // as JSON under "login" in a private preferences file, and Commit writes it
            // synchronously before returning.
            var prefs = Application.Context.GetSharedPreferences("EvnonorOrgData", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            var objData = JsonConvert.SerializeObject(model);
            prefEditor.PutString("login", objData);
            prefEditor.Commit();
        }

        public static void StartWebIntent(this Activity context, string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            // Sends an ACTION_VIEW intent for the URL. If no installed app can handle it,
            // StartActivity throws ActivityNotFoundException.
            Intent intent = new Intent(Intent.ActionView, uri);
            context.StartActivity(intent);
        }

        public static int GetAge(this DateTime dateOfBirth)
        {
            var today = DateTime.Today;

            // Both dates are packed as yyyymmdd integers, and dividing the difference by 10000
            // gives whole years. For a birth on month 6 day 20 of year Y, month 6 day 19 of year
            // Y+30 gives 299999, so 29. The next day gives 300000, so 30.
            var a = (today.Year * 100 + today.Month) * 100 + today.Day;
            var b = (dateOfBirth.Year * 100 + dateOfBirth.Month) * 100 + dateOfBirth.Day;

            return (a - b) / 10000;
        }
        public static DateTime? GetBirthDate(this Android.Support.V4.App.Fragment fr, int day, int month, int year)
        {
            DateTime? date;
            // Any zero part means the date was not filled in. An impossible date, such as day 31
            // of month 2, makes the constructor throw, and the method returns null.
            if (day == 0 || month == 0 || year == 0)
                date = null;
            else
                try
                {
                    date = new DateTime(year, month, day);
                }
                catch
                {
                    return null;
                }
            return date;
        }

        public static int ConvertPixelsToDp(this float pixelValue, View view)
        {
            // Divides by density and truncates: 30 px at density 2.0 gives 15, and 31 px also
            // gives 15.
            int dp = (int)(pixelValue / view.Resources.DisplayMetrics.Density);
            return dp;
        }
        public static int ConvertDpToPixels(this int dpValue, View view)
        {
            // Multiplies by density and truncates: 10 dp at density 1.5 gives 15 px.
            int pixeles = (int)(dpValue * view.Resources.DisplayMetrics.Density);
            return pixeles;
        }

        public static bool GetIfToDisable(this FormStatus formStatus)
        {
            bool disable = false;
            // Disables the form for the listed statuses and for any status whose underlying value
            // is at least FinalPositiveIbcPaid's, so numeric order in the enum matters here.
            if (formStatus == FormStatus.CompleteForm || formStatus == FormStatus.Approved || formStatus == FormStatus.FinalDenegative || formStatus == FormStatus.FinalPositive || formStatus == FormStatus.InProcess || formStatus == FormStatus.Postponed || formStatus >= FormStatus.FinalPositiveIbcPaid)
                disable = true;
            return disable;
        }

        public static bool IsColor(this Bitmap bitmap, ColorCheckType colorCheckType, int radius)
        {
            if (bitmap == null) throw new ArgumentNullException("bitmap");
            bool IsColor = false;
            bool isColorCheck = false;
            // Samples the centre pixel and four pixels radius away from it. A pixel counts as grey
            // when R, G and B are equal. In a 100 by 100 bitmap with radius 10, the samples are
            // (50,50), (60,50), (40,50), (50,60) and (50,40). A radius that reaches outside the
            // bitmap makes GetPixel throw.
            Point p = new Point(bitmap.Width / 2, bitmap.Height / 2);//center
            Color center = new Color(bitmap.GetPixel(p.X, p.Y));
            Color centerRight = new Color(bitmap.GetPixel(p.X + radius, p.Y));
            Color centerLeft = new Color(bitmap.GetPixel(p.X - radius, p.Y));
            Color centerUp = new Color(bitmap.GetPixel(p.X, p.Y + radius));
            Color centerDown = new Color(bitmap.GetPixel(p.X, p.Y - radius));
            // The image counts as colour if any one of the five samples is not grey.
            if (centerUp.R == centerUp.G && centerUp.R == centerUp.B
            && centerRight.R == centerRight.G && centerRight.R == centerRight.B
            && centerDown.R == centerDown.G && centerDown.R == centerDown.B
            && centerLeft.R == centerLeft.G && centerLeft.R == centerLeft.B
            && center.R == center.G && center.R == center.B)
                IsColor = false;
            else
                IsColor = true;

            //check the location of color
            if (colorCheckType == ColorCheckType.Color)
                isColorCheck = IsColor;
            else if (colorCheckType == ColorCheckType.Gray)
                isColorCheck = !IsColor;

            // Color returns the colour result, Gray returns its negation, and any other check type
            // returns false.
            return isColorCheck;
        }
        public static T DBNullSafeTo<T>(this Object input)
        {
            // The cast is an unboxing or reference cast, so the boxed type must match T exactly. A
            // boxed int requested as long throws InvalidCastException. A null input reaches the
            // cast, which returns null for reference types and throws for non-nullable value
            // types.
            if (input != DBNull.Value)
                return (T)input;
            else
                return default(T);
        }
        public static string NullSafeToString(this Object input)
        {
            // Null stays null instead of becoming an empty string.
            if (input != null)
                return input.ToString();
            else
                return null;
        }
        public static string DBNullSafeToString(this Object input)
        {
            // DBNull becomes an empty string, while a plain null input throws on ToString.
            if (input != DBNull.Value)
                return input.ToString();
            else
                return string.Empty;
        }
        public static int DBNullSafeToInt(this Object input)
        {
            // Convert.ToInt32 accepts numeric types and numeric strings and returns 0 for null.
            // Text that does not parse throws FormatException.
            if (input != DBNull.Value)
                return Convert.ToInt32(input);
            else
                return 0;
        }
        public static string Capital(this string name)
        {
            string fullName = string.Empty;
            // Splits on single spaces. Empty parts from repeated spaces still add a separator, so
            // "ana  maria" becomes "Ana  Maria". Separators are added only after the first text
            // part, so a leading space is dropped: " ana" gives "Ana".
            string[] sCompletName = name.Split(' ');
            foreach (string sPart in sCompletName)
            {
                if (fullName != "")
                    fullName += " ";
                sPart.TrimEnd(null);
                sPart.TrimStart(null);
                if (sPart.Length > 0)
                    fullName += SetCapital(sPart);
            }
            return fullName;

        }

        private static string SetCapital(string sName)
        {
            string sFullName = sName;
            // Only the exact lowercase particles "de", "van" and "der" stay unchanged; "DE" is not
            // matched and becomes "De".
            if (sName == "de")
                return "de";
            if (sName == "van")
                return "van";
            if (sName == "der")
                return "der";
            string cLower = sName.ToLower();
            string cUpper = sName.ToUpper();

            // Upper-cases the first character and lower-cases the rest, so "mcDONALD" becomes
            // "Mcdonald".
            sFullName = cUpper[0] + cLower.Substring(1, cLower.Length - 1);
            return sFullName;
        }

        public static string AddQueryStringParameters(this string input, string key, string value)
        {
            string q = "?";
            // Uses "&" only when a "?" appears after index 0. "page" plus a=1 gives "page?a=1",
            // and adding b=2 then gives "page?a=1&b=2". A string starting with "?" gets a second
            // "?". Keys and values are inserted without encoding.
            if (input.IndexOf(q) > 0)
                q = "&";
            return string.Format("{0}{1}{2}={3}", input, q, key, value);
        }
        public static string SetPayPalLang(this string input, string lang)
        {           
            // Returns lang unchanged when it is one of the fourteen listed codes, and "US" for
            // anything else. The match is case-sensitive, so "us" becomes "US". A null lang also
            // falls to the default.
            switch (lang)
            {
                case "PL":
                case "BE":
                case "AT":
                case "AU":
                case "CA":
                case "CH":
                case "CN":
                case "DE":
                case "ES":
                case "FR":
                case "GB":
                case "IT":
                case "NL":
                case "US":
                    break;
                default:
                    lang = "US";
                    break;
            }
            return lang;
        }

        /// <summary>
        /// Return null if the source object is DBNull
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static short? DBNullSafeToShort(this Object input)
        {
            // The "as" conversion yields null for any boxed type other than short, so a boxed int
            // 5 returns null.
            if (input != DBNull.Value)
                return input as short?;
            else
                return null;
        }
        /// <summary>
        /// Return false if the source bool? is null
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool? DBNullSafeToBool(this Object input)
        {
            // DBNull maps to false, but a non-bool value or a plain null input gives null.
            if (input != DBNull.Value)
                return input as bool?;
            else
                return false;
        }
        /// <summary>
        /// Return null if the source object is DBNull
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static DateTime? DBNullSafeToDatetime(this Object input)
        {
            // Any value that is not a boxed DateTime, such as a date string, gives null.
            if (input != DBNull.Value)
                return input as DateTime?;
            else
                return null;
        }

        public static T NullableIntToEnum<T>(this int? varToCheck, int defaultValue)
        {
            // A null input uses defaultValue. Enum.ToObject does not check membership, so 99
            // yields an undefined enum value, and a T that is not an enum throws
            // ArgumentException.
            var value = (T)Enum.ToObject(typeof(T), varToCheck ?? defaultValue);
            return value;
        }

        /// <summary>
        /// Parse any type of data, int decimal bool etc
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stringToParse"></param>
        /// <returns></returns>
        public static T Parse<T>(this string stringToParse)
        {
            T returnValue;
            try
            {
                // Convert.ChangeType uses the current culture. Format, overflow and cast failures
                // all return default(T): "12" gives 12, while "abc" and "1.5" requested as int
                // both give 0.
                returnValue = (T)Convert.ChangeType(stringToParse, typeof(T));
            }
            catch
            {
                returnValue = default(T);
            }
            return returnValue;
        }

        /// <summary>
        /// Similar to Exists method from List<>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static bool Exists<TSource>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, bool>> predicate)
        {
            // Composing Where with Any keeps the predicate as an expression, so a query provider
            // can translate it instead of loading the rows.
            return source.Where(predicate).Any();
        }

        public static bool Exists<TSource>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, int, bool>> predicate)
        {
            // In this overload the predicate's int argument is the element's index in the
            // sequence.
            return source.Where(predicate).Any();
        }

        public static int? GetDictionaryKeyOfMaxDecimalValue(this Dictionary<int?, decimal> enumerable)
        {
            // The fold keeps the left entry only when it is strictly greater, so ties go to the
            // later entry. For example, {1:5, 2:9, 3:9} returns key 3. An empty dictionary makes
            // Aggregate throw InvalidOperationException.
            int? id = enumerable.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
            return id;
        }

        public static NameValueCollection ToNameValueCollection(this string stringToConvert)
        {
            var nameValueCollection = new NameValueCollection();
            if (!string.IsNullOrEmpty(stringToConvert))
            {
                // Splits on "&" and then on "=". Empty pairs, as in "a=1&&b=2", are skipped. A
                // pair with no "=" throws IndexOutOfRangeException, and text after a second "=" is
                // lost. Nothing is URL-decoded, and a leading "?" stays part of the first key.
                string[] pairs = stringToConvert.Split('&');
                foreach (string pair in pairs)
                {
                    if (!string.IsNullOrEmpty(pair))
                    {
                        string[] parts = pair.Split('=');
                        // A repeated key adds another value under the same name, and the indexer
                        // returns the values joined with commas.
                        nameValueCollection.Add(parts[0], parts[1]);
                    }
                }
            }
            return nameValueCollection;
        }

        public static string NameValueToSring(this NameValueCollection collectionToConvert)
        {
            // Empty collections give an empty string. Each key is written once, with the
            // comma-joined values from the indexer and no encoding, so simple input from
            // ToNameValueCollection round-trips unchanged.
            if (collectionToConvert == null) throw new ArgumentNullException("Collection is null.");

            var sb = new System.Text.StringBuilder();
            if (collectionToConvert.Count > 0)
            {
                foreach (var key in collectionToConvert.AllKeys)
                {
                    if (sb.Length > 0) sb.Append("&");
                    sb.Append(key);
                    sb.Append("=");
                    sb.Append(collectionToConvert[key]);
                }
            }
            return sb.ToString();
        }

    }
}
