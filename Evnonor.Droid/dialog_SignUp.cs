/*
 * Defines the arguments for a sign-up event and a DialogFragment that shows a title and body text.
 * The title and content come in through the constructor and are written into the dialog_default
 * layout, with bold and secondary fonts, when the view is created. The window drops its title bar
 * and takes a custom animation style. The OK button only dismisses the dialog.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Evnonor.Droid.Global;

namespace Evnonor.Droid
{


    /// <summary>
    /// Carries the first name, email and password entered at sign-up as plain settable properties.
    /// </summary>
    public class OnSignUpEventArgs : EventArgs
    {

        private string mFirstName;
        private string mEmail;
        private string mPassword;
        public string FirstName
        {
            get { return mFirstName; }
            set { mFirstName = value; }
        }
        public string Email
        {
            get { return mEmail; }
            set { mEmail = value; }
        }
        public string Password
        {
            get { return mPassword; }
            set { mPassword = value; }
        }

        public OnSignUpEventArgs(string firstName, string email, string password)
        {

            this.FirstName = firstName;
            this.Email = email;
            this.Password = password;
        }
    }



    class dialog_SignUp:DialogFragment
    {

        private EditText mTxtFirstName;
        private EditText mTxtEmail;
        private EditText mTxtPassword;
        private Button mbtnDialogOK;

        private string mtitle;
        private string mcontent;
        public event EventHandler<OnSignUpEventArgs> mOnSignUpComplete;

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor, so this one is
        /// kept alongside the title/content overload.
        /// </summary>
        public dialog_SignUp() { }

        public dialog_SignUp(string title, string content)
        {
            mtitle = title;
            mcontent = content;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                           Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the DialogFragment attaches the returned view to its
            // window itself.
            var view = inflater.Inflate(Resource.Layout.dialog_default, container, false);

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtDialogTitle);
            txtTitle.Text = mtitle;
            txtTitle.Typeface = FontsAccess.BoldFont;

            TextView txtContent = view.FindViewById<TextView>(Resource.Id.txtDialogContent);
            txtContent.Text = mcontent;
            
            txtContent.Typeface = FontsAccess.SecondaryFont;

            mbtnDialogOK = view.FindViewById<Button>(Resource.Id.btnDialogOK);
            mbtnDialogOK.Click += mbtnDialogOK_Click;

            return view;
        }

        private void mbtnDialogOK_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The no-title feature must be requested before base.OnActivityCreated sets the
            // dialog's content view, otherwise Android rejects the request.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimations;
        }
    }

}
