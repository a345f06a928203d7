using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// A GridView with full-width header and footer rows. Each header or footer takes one whole
    /// row, so with 2 columns the first item of the adapter is at position 2 after one header.
    /// </summary>
    public class GridViewWithHeaderAndFooter : GridView
    {
        private readonly List<View> _headers = new List<View>();
        private readonly List<View> _footers = new List<View>();

        public GridViewWithHeaderAndFooter(Context context) : base(context)
        {
        }

        public GridViewWithHeaderAndFooter(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Must be called before the adapter is set.
        /// </summary>
        public void AddHeaderView(View view)
        {
            _headers.Add(new FullWidthLayout(this, view));
        }

        public void AddFooterView(View view)
        {
            _footers.Add(new FullWidthLayout(this, view));
        }

        public override IListAdapter Adapter
        {
            get { return base.Adapter; }
            set { base.Adapter = value == null ? null : new HeaderFooterAdapter(this, value); }
        }

        private int columns => NumColumns;

        /// <summary>
        /// Wraps the app's adapter: header rows, then its items padded to a full row, then footer
        /// rows. The cells after a header or footer in its row are blank.
        /// </summary>
        private class HeaderFooterAdapter : BaseAdapter
        {
            private readonly GridViewWithHeaderAndFooter _grid;
            private readonly IListAdapter _inner;

            public HeaderFooterAdapter(GridViewWithHeaderAndFooter grid, IListAdapter inner)
            {
                _grid = grid;
                _inner = inner;
                _inner.RegisterDataSetObserver(new InnerObserver(this));
            }

            private int headerCells => _grid._headers.Count * _grid.columns;

            private int itemCells => (_inner.Count + _grid.columns - 1) / _grid.columns * _grid.columns;

            public override int Count => headerCells + itemCells + _grid._footers.Count * _grid.columns;

            public override Java.Lang.Object GetItem(int position)
            {
                int index = position - headerCells;
                return index >= 0 && index < _inner.Count ? _inner.GetItem(index) : null;
            }

            public override long GetItemId(int position)
            {
                int index = position - headerCells;
                return index >= 0 && index < _inner.Count ? _inner.GetItemId(index) : -1;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                int index = position - headerCells;
                if (index >= 0 && index < _inner.Count)
                {
                    // Recycled header, footer or blank cells are not the inner adapter's rows.
                    bool ownView = convertView == null || convertView is FullWidthLayout || convertView.Tag is BlankTag;
                    return _inner.GetView(index, ownView ? null : convertView, parent);
                }

                if (index < 0 && position % _grid.columns == 0)
                {
                    return _grid._headers[position / _grid.columns];
                }

                int footerCell = index - itemCells;
                if (footerCell >= 0 && footerCell % _grid.columns == 0)
                {
                    return _grid._footers[footerCell / _grid.columns];
                }

                var blank = new View(parent.Context);
                blank.Tag = new BlankTag();
                blank.Visibility = ViewStates.Invisible;
                return blank;
            }
        }

        private class BlankTag : Java.Lang.Object
        {
        }

        private class InnerObserver : DataSetObserver
        {
            private readonly BaseAdapter _outer;

            public InnerObserver(BaseAdapter outer)
            {
                _outer = outer;
            }

            public override void OnChanged()
            {
                _outer.NotifyDataSetChanged();
            }

            public override void OnInvalidated()
            {
                _outer.NotifyDataSetInvalidated();
            }
        }

        /// <summary>
        /// Holds a header or footer and measures it to the grid's full width rather than one
        /// column's.
        /// </summary>
        private class FullWidthLayout : FrameLayout
        {
            private readonly GridView _grid;

            public FullWidthLayout(GridView grid, View content) : base(grid.Context)
            {
                _grid = grid;
                AddView(content);
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                int width = _grid.Width - _grid.PaddingLeft - _grid.PaddingRight;
                if (width > 0)
                {
                    widthMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
                }
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }
    }
}
