/*
 * Shows a password-recovery dialog that collects an email address and asks the server to send a
 * recovery mail. OnCreateView inflates the layout, caches its views in fields and wires the OK
 * button. OnActivityCreated then styles those cached views, so it relies on OnCreateView having
 * run first. The click handler validates the address, awaits the send call, and either dismisses
 * with a confirmation toast or stays open with an error toast.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Droid.Extensions;
using Evnonor.Droid.Global;
using System;
using Plugin.CurrentActivity;

namespace Evnonor.Droid
{
    class Dialog_RecoverPassword : DialogFragment
    {
        TextView mTitle;
        EditText mTxtEmail;
        TextView mTxtErrEmail;
        Button mbtnDialogOK;
        ProgressBar mProgressSend;

        public event EventHandler<OnSignUpEventArgs> mOnSignUpComplete;

        public Dialog_RecoverPassword() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(DalreNia.Resource.Layout.Layout_RecoverPassword, container, false);
            mTitle = view.FindViewById<TextView>(DalreNia.Resource.Id.txtTitle);
            mTxtEmail = view.FindViewById<EditText>(DalreNia.Resource.Id.editText);
            mTxtErrEmail = view.FindViewById<TextView>(DalreNia.Resource.Id.txtErrEditText);
            mbtnDialogOK = view.FindViewById<Button>(DalreNia.Resource.Id.btnDialogOK);
            mProgressSend = view.FindViewById<ProgressBar>(DalreNia.Resource.Id.progressSend);

            mbtnDialogOK.Click += mbtnDialogOK_Click;
            return view;
        }

        async void mbtnDialogOK_Click(object sender, EventArgs e)
        {
            // Both checks write into mTxtErrEmail. Because of &&, the format check runs only after
            // the required check passes, so an empty field shows just one error.
            if (FormValidation.ValidateRequiredEditText(mTxtEmail, 1, null, mTxtErrEmail) && FormValidation.IsValidEmail(mTxtEmail, mTxtErrEmail))
            {
                // The button stays disabled while the request is pending, so repeated taps cannot
                // queue several mails. Both result branches enable it again.
                mbtnDialogOK.Enabled = false;
                mProgressSend.Visibility = ViewStates.Visible;
                var success = await Proxy.SendAccountEmail(mTxtEmail.Text);
                mProgressSend.Visibility = ViewStates.Gone;
                // Only a result of exactly 1 counts as success. Any other value keeps the dialog
                // open so the user can retry.
                if (success == 1)
                {
                    Toast.MakeText(Activity, GetString(DalreNia.Resource.String.dialogEmailSentTitle), ToastLength.Long).Show();
                    Activity.Closekeyboard();
                    mbtnDialogOK.Enabled = true;
                    DismissAllowingStateLoss();
                }
                else
                {
                    mbtnDialogOK.Enabled = true;
                    Toast.MakeText(Activity, GetString(DalreNia.Resource.String.errSendingRecoveryMail), ToastLength.Long).Show();
                }
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // This is requested before the base call, which puts the view into the dialog; a
            // window feature must be set before content is added.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);

            mTitle.Typeface = FontsAccess.MainFont;
            mTxtEmail.InitEditText(mTxtErrEmail, true);
            Dialog.Window.Attributes.WindowAnimations = DalreNia.Resource.Style.DialogAnimation;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
        }
    }
}
