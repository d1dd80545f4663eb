/*
 * Binds a list of SpinnerItem values to an Android Spinner and draws each row from the
 * adapterspinner layout in the main font. Depending on the constructor, it subscribes to the
 * spinner's ItemSelected event to record PositionSelected and to run required-field validation
 * through FormValidation, which writes to the given error TextView. A disabled adapter greys its
 * rows, and the overloads that take disableMode attach no selection handler when it is set.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Evnonor.Droid.Global;

namespace Evnonor.Droid.Global
{
    class ArrayAdapterForSpinner : BaseAdapter<SpinnerItem>
    {
        List<SpinnerItem> mItems;
        Context mContext;
        Spinner mSpinner;
        TextView mTxtErrMsg;
        TextView mFirstItem;
        bool mDisableMode;
        /// <summary>
        /// Starts false, so the first selection event only records the position. Each handler then
        /// switches it on, and later selections are validated.
        /// </summary>
        public bool ValidationMode { get; set; }

        public List<Spinner> SpinnerGroup { get; set; }

        /// <summary>
        /// Stays 0 until a subscribed ItemSelected handler fires. When disableMode is set, no
        /// handler is attached, so it keeps reporting 0.
        /// </summary>
        public int PositionSelected { get; private set; }

        public List<SpinnerItem> Items { get { return mItems; } }

        public ArrayAdapterForSpinner(List<SpinnerItem> items, Context context, Spinner spinner)
        {
            mItems = items;
            mContext = context;
            mSpinner = spinner;
            PositionSelected = 0;
            ValidationMode = false;
        }

        public ArrayAdapterForSpinner(List<SpinnerItem> items, Context context, Spinner spinner, TextView txtErrMsg)
            : this(items, context, spinner)
        {
            this.mTxtErrMsg = txtErrMsg;
            this.mFirstItem = null;

            mSpinner.ItemSelected += (sender, e) =>
            {
                if (ValidationMode)
                {
                    FormValidation.ValidateRequiredSpinner(e.Position, mTxtErrMsg, mSpinner);
                }

                PositionSelected = e.Position;
                ValidationMode = true;
            };
        }

        /// <summary>
        /// With required false, selections are still tracked but never validated.
        /// </summary>
        public ArrayAdapterForSpinner(List<SpinnerItem> items, Context context, Spinner spinner, TextView txtErrMsg, bool disableMode, bool required = true)
            : this(items, context, spinner)
        {
            this.mDisableMode = disableMode;
            this.mTxtErrMsg = txtErrMsg;
            this.mFirstItem = null;

            if (!mDisableMode)
            {
                mSpinner.ItemSelected += (sender, e) =>
                {
                    if (ValidationMode && required)
                    {
                        FormValidation.ValidateRequiredSpinner(e.Position, mTxtErrMsg, mSpinner);
                    }

                    PositionSelected = e.Position;
                    ValidationMode = true;
                };
            }
        }

        /// <summary>
        /// Passes SpinnerGroup so that validation sees the whole group of spinners. mDisableMode is
        /// not set here, so GetView does not grey the rows.
        /// </summary>
        public ArrayAdapterForSpinner(List<SpinnerItem> items, Context context, Spinner spinner, TextView txtErrMsg, List<Spinner> list, bool disableMode)
            : this(items, context, spinner)
        {
            this.SpinnerGroup = list;
            this.mTxtErrMsg = txtErrMsg;
            this.mFirstItem = null;
            if (!disableMode)
            {
                mSpinner.ItemSelected += (sender, e) =>
                {
                    if (ValidationMode)
                    {
                        FormValidation.ValidateRequiredSpinner(e.Position, mTxtErrMsg, mSpinner, SpinnerGroup);
                    }

                    PositionSelected = e.Position;
                    ValidationMode = true;
                };
            }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so an id only matches an item while the list order
            // stays the same.
            return position;
        }

        public override SpinnerItem this[int position] { get { return mItems[position]; } }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when Android supplies one and inflates a new row only
            // otherwise.
            var view = convertView;
            if (view == null)
            {
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.adapterspinner, null, false);
            }
            var txtName = view.FindViewById<TextView>(Resource.Id.spinnerText);
            txtName.Text = mItems[position].Text;
            txtName.Typeface = FontsAccess.MainFont;

            if (mDisableMode)
            {
                txtName.SetTextColor(Color.ParseColor("#8a8989"));
            }

            if (position == 0)
            {
                mFirstItem = txtName;
            }

            return view;
        }
    }
}
