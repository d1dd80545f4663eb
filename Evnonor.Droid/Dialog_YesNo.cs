/*
 * Shows a yes/no dialog fragment without a title bar. Pressing Yes raises OnYesClick to its
 * subscribers and then closes the dialog. Pressing No only closes it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Evnonor.Droid
{
    class Dialog_YesNo : DialogFragment
    {
        Button mbtnDialogYes;
        Button mbtnDialogNo;

        public event System.EventHandler OnYesClick;

        public Dialog_YesNo()
        {
                
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.view_yes_no_dialog, container, false);
            mbtnDialogYes = view.FindViewById<Button>(Resource.Id.btnDialogYesNo_Yes);
            mbtnDialogNo = view.FindViewById<Button>(Resource.Id.btnDialogYesNo_No);

            // Removing before adding keeps each handler attached at most once to these button
            // objects.
            mbtnDialogYes.Click -= MbtnDialogYes_Click;
            mbtnDialogNo.Click -= MbtnDialogNo_Click;

            mbtnDialogYes.Click += MbtnDialogYes_Click;
            mbtnDialogNo.Click += MbtnDialogNo_Click;
            return view;
        }

        void MbtnDialogNo_Click(object sender, System.EventArgs e)
        {
            this.Dismiss();
        }

        void MbtnDialogYes_Click(object sender, System.EventArgs e)
        {
            // Subscribers run before Dismiss, while the dialog is still showing. They receive null
            // as their EventArgs.
            OnYesClick?.Invoke(this, null);
            this.Dismiss();
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // RequestFeature must be called before the dialog's content is set, which is why it
            // comes before base.OnActivityCreated. The window animation is set afterwards.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.MyAnimation_Window;
        }

    }
}
