// Stand-in for the AndroidX bindings (Fragment, AppCompat, RecyclerView, ViewPager, CardView, Core) used by the app.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Device;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => Fragments;

        internal override FragmentManager Fragments => fragments ??= new FragmentManager(this, null);
    }

    public class Fragment : Java.Lang.Object
    {
        // 0 none, 1 created with its view, 2 activity created, 3 started, 4 resumed.
        internal int State;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal bool FromLayout;
        FragmentManager children;

        public FragmentActivity Activity { get; private set; }

        public Context Context => Activity;

        public View View { get; private set; }

        public bool IsAdded => Manager != null;

        public bool IsHidden { get; private set; }

        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttached && View.Visibility == ViewStates.Visible;

        public int Id => ContainerId;

        public FragmentManager FragmentManager => Manager;

        public FragmentManager ChildFragmentManager => children ??= new FragmentManager(Activity, this);

        // The child manager if one was made (a search need not make one).
        internal FragmentManager MadeChildFragmentManager => children;

        /// <summary>
        /// When not attached to an activity, this falls back to the app's resources, whereas
        /// AndroidX Fragment throws an IllegalStateException.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? Resources.App;

        public LayoutInflater LayoutInflater => LayoutInflater.Create(Activity, ChildFragmentManager);

        public string GetString(int resId) => Resources.GetString(resId);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public override string ToString() => GetType().Name;

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        // Moves the fragment up or down its lifecycle; its child fragments follow it.
        internal void MoveTo(int target, ViewGroup container)
        {
            while (State < target)
            {
                switch (State)
                {
                    case 0:
                        Activity = Manager.Activity;
                        OnAttach(Activity);
                        OnCreate(null);
                        // Every callback here gets a null Bundle, so nothing is ever restored;
                        // AndroidX passes the saved state when it re-creates a fragment.
                        View = OnCreateView(LayoutInflater, container, null);
                        if (View != null)
                        {
                            if (ContainerId != 0 && View.Id == 0 && FromLayout)
                                View.Id = ContainerId;
                            if (container != null && !FromLayout)
                                container.AddView(View);
                            OnViewCreated(View, null);
                        }
                        State = 1;
                        children?.MoveTo(1);
                        break;
                    case 1:
                        OnActivityCreated(null);
                        State = 2;
                        children?.MoveTo(2);
                        break;
                    case 2:
                        OnStart();
                        State = 3;
                        children?.MoveTo(3);
                        break;
                    case 3:
                        OnResume();
                        State = 4;
                        children?.MoveTo(4);
                        break;
                }
            }
            while (State > target)
            {
                switch (State)
                {
                    case 4:
                        children?.MoveTo(3);
                        OnPause();
                        break;
                    case 3:
                        children?.MoveTo(2);
                        OnStop();
                        break;
                    case 1:
                        children?.MoveTo(0);
                        OnDestroyView();
                        View?.ParentGroup?.RemoveView(View);
                        View = null;
                        OnDestroy();
                        OnDetach();
                        Activity = null;
                        break;
                }
                State--;
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal readonly Fragment Parent;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Activity = activity;
            Parent = parent;
        }

        int HostState => Parent != null ? Parent.State : activityState;

        int activityState;

        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        // Fragments whose <fragment> tag sits in a child's layout are found from the activity too.
        public Fragment FindFragmentById(int id)
        {
            for (int i = added.Count - 1; i >= 0; i--)
                if (added[i].ContainerId == id)
                    return added[i];
            foreach (var f in added)
            {
                var nested = f.MadeChildFragmentManager?.FindFragmentById(id);
                if (nested != null)
                    return nested;
            }
            return null;
        }

        internal View HostView => Parent != null ? Parent.View : Activity.ContentFrame;

        internal void MoveTo(int state)
        {
            if (Parent == null)
                activityState = state;
            foreach (var f in added.ToList())
                f.MoveTo(Math.Min(state, HostState), null);
        }

        // A <fragment> tag: the fragment is made with its view at once, so the inflater can place it.
        internal View AddFromLayout(Fragment fragment, int id, ViewGroup parent)
        {
            fragment.Manager = this;
            fragment.ContainerId = id;
            fragment.FromLayout = true;
            added.Add(fragment);
            fragment.MoveTo(Math.Max(1, HostState), parent);
            return fragment.View;
        }

        internal void Add(Fragment fragment, int containerId)
        {
            var container = containerId == 0 ? null : HostView?.FindViewById(containerId) as ViewGroup;
            if (containerId != 0 && container == null)
                throw new Java.Lang.IllegalArgumentException("No view found for id " + AppResources.Name("Id", containerId) + " for fragment " + fragment);
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            added.Add(fragment);
            fragment.MoveTo(HostState, container);
        }

        internal void Remove(Fragment fragment)
        {
            if (!added.Remove(fragment))
                return;
            fragment.MoveTo(0, null);
            fragment.Manager = null;
        }

        internal void Replace(Fragment fragment, int containerId)
        {
            foreach (var old in added.Where(f => f.ContainerId == containerId).ToList())
                Remove(old);
            Add(fragment, containerId);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> steps = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            steps.Add(() => manager.Add(fragment, containerViewId));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            steps.Add(() => manager.Replace(fragment, containerViewId));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            steps.Add(() => manager.Remove(fragment));
            return this;
        }

        // As on Android, a commit runs after the current callback.
        public int Commit()
        {
            Phone.Post(CommitNow);
            // Always 0 in this stub; AndroidX returns the back-stack entry id, or a negative
            // number when the transaction was not added to the back stack.
            return 0;
        }

        public void CommitNow()
        {
            if (manager.Activity.IsDestroyed || (manager.Parent != null && manager.Parent.State == 0))
                return;
            foreach (var step in steps)
                step();
            steps.Clear();
        }
    }

    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (pages.TryGetValue(position, out var page))
                return page;
            page = GetItem(position);
            pages[position] = page;
            // The page is added to the manager at once; AndroidX FragmentStatePagerAdapter
            // collects page changes in one transaction and commits it in FinishUpdate.
            manager.Add(page, container.Id);
            return page;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // The page is dropped with no saved state, unlike AndroidX FragmentStatePagerAdapter,
            // which keeps each destroyed page's state to restore it when the page is made again.
            pages.Remove(position);
            manager.Remove((Fragment)@object);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        /// <summary>
        /// Only a plain frame in this stub: there is no corner radius, elevation or card background
        /// as in AndroidX CardView.
        /// </summary>
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Always Granted in this stub, whatever the permission; the real ContextCompat reports
        /// whether the app actually holds it.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;

        public static int GetColor(Context context, int id) => AppResources.GetColor(id);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method destroyItem was not overridden");

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= ScheduleLayout;
                    foreach (var item in items.ToList())
                        adapter.DestroyItem(this, item.Key, item.Value);
                    items.Clear();
                }
                adapter = value;
                current = 0;
                if (adapter != null)
                    adapter.Changed += ScheduleLayout;
                ScheduleLayout();
            }
        }

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // The smoothScroll flag is ignored here; AndroidX ViewPager animates to the page when
            // it is true.
            current = adapter == null ? 0 : Math.Max(0, Math.Min(item, adapter.Count - 1));
            ScheduleLayout();
        }

        // At layout only the current page is made; the others are destroyed.
        internal override void Layout()
        {
            if (adapter == null)
                return;
            // Only the current page is kept; AndroidX ViewPager also keeps the neighbouring pages
            // within its offscreen page limit, one on each side by default.
            foreach (var item in items.Where(i => i.Key != current || i.Key >= adapter.Count).ToList())
            {
                adapter.DestroyItem(this, item.Key, item.Value);
                items.Remove(item.Key);
            }
            if (current < adapter.Count && !items.ContainsKey(current))
                items[current] = adapter.InstantiateItem(this, current);
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;

        Adapter adapter;
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool HasFixedSize { get; set; }

        /// <summary>
        /// Always idle in this stub; AndroidX reports dragging or settling while the list scrolls.
        /// </summary>
        public int ScrollState => ScrollStateIdle;

        internal LayoutManager Manager { get; private set; }

        internal override IEnumerable<View> Children => Views.Concat(holders.Select(h => h.ItemView));

        internal IList<View> Rows => holders.Select(h => h.ItemView).ToList();

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
                this.adapter.Changed -= ScheduleLayout;
            this.adapter = adapter;
            if (adapter != null)
                adapter.Changed += ScheduleLayout;
            ScheduleLayout();
        }

        public void SetLayoutManager(LayoutManager layout) => Manager = layout;

        internal override void Layout()
        {
            foreach (var h in holders)
                h.ItemView.ParentGroup = null;
            holders.Clear();
            // A fresh holder is created and bound for every item on each layout, and none is
            // reused; AndroidX RecyclerView binds only the rows that fit on screen and recycles
            // their holders.
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                holder.AdapterPosition = i;
                adapter.OnBindViewHolder(holder, i);
                AttachRow(holder.ItemView);
                holders.Add(holder);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            // The reverseLayout argument is ignored here, while AndroidX keeps it as ReverseLayout
            // and lays the items out from the end.
            Orientation = orientation;
        }

        public int Orientation { get; }
    }
}
