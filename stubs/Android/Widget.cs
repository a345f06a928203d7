// Stand-in for Android.Widget of Mono.Android: widgets keep what the app sets; lists ask their adapters for rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Device;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                // Only InputFilterLengthFilter and InputFilterAllCaps change the text in this
                // stub, applied in array order, and any other IInputFilter passes the text through
                // unchanged, unlike Android, where setText runs every filter's own Filter method.
                text = filters.Aggregate(value ?? "", (t, f) => f is InputFilterLengthFilter l && t.Length > l.Max ? t.Substring(0, l.Max) : f is InputFilterAllCaps ? t.ToUpperInvariant() : t);
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(text), 0, old.Length, text.Length));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }

        public string Error { get; set; }

        public float TextSize { get; private set; } = 28;

        public InputTypes InputType { get; set; }

        public ImeAction ImeOptions { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public ITransformationMethod TransformationMethod { get; set; }

        internal Color TextColor { get; private set; }

        public int CurrentTextColor => TextColor;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public void SetText(string text, BufferType type) => Text = text;

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters ?? new IInputFilter[0];
        }

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>
        /// Px sizes are stored as given and every other unit is multiplied by ScaledDensity, unlike
        /// Android, which applies ScaledDensity only to Sp, uses Density for Dip and its own
        /// factors for Pt, In and Mm.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = unit == ComplexUnitType.Px ? size : size * Resources.DisplayMetrics.ScaledDensity;

        /// <summary>
        /// The style resource is ignored, so text color, size and other attributes stay as they
        /// were, unlike Android, which applies the attributes of the text appearance style.
        /// </summary>
        public void SetTextAppearance(int resId)
        {
        }

        /// <summary>
        /// Drawables are ignored here and nothing is kept for them, unlike Android, which shows
        /// them beside the text.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom)
        {
        }

        internal bool OnEditorAction(ImeAction action)
        {
            if (EditorAction == null)
                return false;
            var e = new EditorActionEventArgs(true, action, null);
            EditorAction(this, e);
            return e.Handled;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public class EditorActionEventArgs : EventArgs
        {
            /// <summary>
            /// The key event argument is dropped and not exposed, unlike Mono.Android's
            /// EditorActionEventArgs, which offers it as Event.
            /// </summary>
            public EditorActionEventArgs(bool handled, ImeAction actionId, Java.Lang.Object e)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int SelectionStart { get; private set; }

        /// <summary>
        /// Only SelectionStart is stored, with no range check, unlike Android, which throws
        /// IndexOutOfBoundsException for an index past the text.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
                Checked = true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal int ImageResource { get; private set; }

        public void SetImageResource(int resId) => ImageResource = resId;

        /// <summary>
        /// The drawable is ignored and ImageResource keeps its old value, unlike Android, where the
        /// drawable replaces the shown image.
        /// </summary>
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public float WeightSum { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    #region Adapters

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
        int Count { get; }
        bool IsEmpty { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> observers = new List<Android.Database.DataSetObserver>();

        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Add(observer);

        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Remove(observer);

        public abstract int Count { get; }

        public virtual bool IsEmpty => Count == 0;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual void NotifyDataSetChanged() => observers.ToList().ForEach(o => o.OnChanged());

        public virtual void NotifyDataSetInvalidated() => observers.ToList().ForEach(o => o.OnInvalidated());
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            object item = this[position];
            return item as Java.Lang.Object ?? new Java.Lang.Object(item);
        }
    }

    public interface IExpandableListAdapter : Android.Runtime.IJavaObject
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    #endregion

    #region Adapter views

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        internal IAdapter Core;
        internal readonly List<View> Rows = new List<View>();

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int Count => RowCount;

        public int SelectedItemPosition { get; internal set; } = InvalidPosition;

        public View SelectedView => SelectedItemPosition >= 0 && SelectedItemPosition < Rows.Count ? Rows[SelectedItemPosition] : null;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal override IEnumerable<View> Children => Views.Concat(Rows);

        internal virtual int RowCount => Core?.Count ?? 0;

        internal void SetAdapterCore(IAdapter adapter)
        {
            observer ??= new Observer(ScheduleLayout);
            Core?.UnregisterDataSetObserver(observer);
            Core = adapter;
            adapter?.RegisterDataSetObserver(observer);
            // As Android's setAdapter clears its recycler: the old rows are no convertView for the new adapter.
            recyclerCleared = true;
            ScheduleLayout();
        }

        bool recyclerCleared;

        Observer observer;

        internal sealed class Observer : Android.Database.DataSetObserver
        {
            readonly Action changed;

            public Observer(Action changed)
            {
                this.changed = changed;
            }

            public override void OnChanged() => changed();

            public override void OnInvalidated() => changed();
        }

        // As on Android, rows are (re)made at the next layout pass, after the current callback.
        internal override void Layout()
        {
            var old = Rows.ToList();
            foreach (var row in old)
                row.ParentGroup = null;
            Rows.Clear();
            if (recyclerCleared)
                old.Clear();
            recyclerCleared = false;
            // Every adapter position gets a row built at each layout, however many there are,
            // unlike Android's list views, which build views only for the rows on screen.
            for (int i = 0; i < RowCount; i++)
            {
                var row = MakeRow(i, i < old.Count ? old[i] : null);
                if (row == null)
                    continue;
                AttachRow(row);
                Rows.Add(row);
            }
        }

        internal virtual View MakeRow(int position, View convertView) => Core.GetView(position, convertView, this);

        internal virtual void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, Rows.ElementAtOrDefault(position), position, Core?.GetItemId(position) ?? position));
        }

        internal void RaiseItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, Rows.ElementAtOrDefault(position), position, Core?.GetItemId(position) ?? position));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual T Adapter
        {
            get => Core as T;
            set => SetAdapterCore(value);
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int NumColumns { get; set; } = 1;
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandable;
        readonly HashSet<int> expanded = new HashSet<int>();
        readonly List<(int Group, int Child)> flat = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandable is BaseExpandableListAdapter old)
                old.Changed -= ScheduleLayout;
            expandable = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter changing)
                changing.Changed += ScheduleLayout;
            ScheduleLayout();
        }

        public bool ExpandGroup(int groupPos)
        {
            var added = expanded.Add(groupPos);
            ScheduleLayout();
            return added;
        }

        public bool CollapseGroup(int groupPos)
        {
            var removed = expanded.Remove(groupPos);
            ScheduleLayout();
            return removed;
        }

        internal override int RowCount => expandable == null ? base.RowCount : flat.Count;

        internal override void Layout()
        {
            if (expandable != null)
            {
                flat.Clear();
                for (int g = 0; g < expandable.GroupCount; g++)
                {
                    flat.Add((g, -1));
                    if (expanded.Contains(g))
                        for (int c = 0; c < expandable.GetChildrenCount(g); c++)
                            flat.Add((g, c));
                }
            }
            base.Layout();
        }

        internal override View MakeRow(int position, View convertView)
        {
            if (expandable == null)
                return base.MakeRow(position, convertView);
            var (g, c) = flat[position];
            // The convertView argument is always passed to the adapter as null here, so group and
            // child views are never reused, unlike Android's ExpandableListView, which hands
            // recycled views back to the adapter.
            return c < 0
                ? expandable.GetGroupView(g, expanded.Contains(g), null, this)
                : expandable.GetChildView(g, c, c == expandable.GetChildrenCount(g) - 1, null, this);
        }

        internal override void PerformItemClick(int position)
        {
            if (expandable == null)
            {
                base.PerformItemClick(position);
                return;
            }
            var (g, c) = flat[position];
            if (c < 0)
            {
                if (!CollapseGroup(g))
                    ExpandGroup(g);
            }
            else
                ChildClick?.Invoke(this, new ChildClickEventArgs(this, Rows.ElementAtOrDefault(position), g, c, expandable.GetChildId(g, c)));
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        int lastSelected = InvalidPosition;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                lastSelected = InvalidPosition;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : InvalidPosition;
                base.Adapter = value;
            }
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ScheduleLayout();
        }

        public void SetSelection(int position, bool animate) => SetSelection(position);

        // The selection is checked at layout, as on Android: ItemSelected is raised when it differs from the last one reported.
        internal override void Layout()
        {
            base.Layout();
            if (SelectedItemPosition >= RowCount)
                SelectedItemPosition = RowCount - 1;
            if (SelectedItemPosition < 0 && RowCount > 0)
                SelectedItemPosition = 0;
            if (SelectedItemPosition != lastSelected && SelectedItemPosition >= 0)
            {
                lastSelected = SelectedItemPosition;
                RaiseItemSelected(SelectedItemPosition);
            }
        }

        /// <summary>
        /// Each row comes from GetDropDownView, unlike Android's Spinner, which shows the selected
        /// item through GetView and uses GetDropDownView only for the open drop-down list.
        /// </summary>
        internal override View MakeRow(int position, View convertView) => ((ISpinnerAdapter)Core).GetDropDownView(position, convertView, this);

        internal override void PerformItemClick(int position) => SetSelection(position);
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    #endregion
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}
