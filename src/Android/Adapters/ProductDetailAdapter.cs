/*
 * Serves one ProductDetailFragment per entry of a shared observable collection of product holders
 * to a fragment-state pager. Count follows the collection's size, and GetItem builds a new
 * fragment for each request and hands it the position and the matching holder.
 */
using System;
using System.Collections.ObjectModel;
using AndroidX.Fragment.App;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    public class ProductDetailAdapter : FragmentStatePagerAdapter
    {
        private ObservableCollection<ProductItemHolder> _ocProductItemHolder;
        private FragmentActivity _parentActivity;

        public ProductDetailAdapter(FragmentManager fm, ObservableCollection<ProductItemHolder> ocProductItemHolder, FragmentActivity parentActivity) : base(fm)
        {
            this._ocProductItemHolder = ocProductItemHolder;
            this._parentActivity = parentActivity;
        }

        public override int Count
        {
            get
            {
                // A null collection gives a count of 0, so the pager shows no pages instead of
                // throwing.
                return this._ocProductItemHolder?.Count ?? 0;
            }
        }
        public override Fragment GetItem(int position)
        {
            ProductDetailFragment pdf = new ProductDetailFragment();
            try
            {
                if (this._ocProductItemHolder != null)
                {
                    if (this._ocProductItemHolder[position] != null)
                    {
                        pdf.position = position;
                        pdf._productItemHolder = this._ocProductItemHolder[position];
                    }
                }
            }
            catch (Exception ex)
            {
                // An out-of-range position or any other failure shows an error dialog, and the
                // fragment is still returned without its position or holder set.
                Helpers.DialogHelper.ShowErrorDialog(this._parentActivity, this._parentActivity, ex, "ProductDetailAdapter.GetItem");
            }
            return pdf;
        }

    }
}
