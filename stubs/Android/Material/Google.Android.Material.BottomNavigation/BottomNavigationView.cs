// Stand-in for the Android host (Material Components: com.google.android.material.navigation and
// .bottomnavigation): the tab bar. Its menu comes from the layout's app:menu (res/menu/NAME.xml); selecting
// an item (a tap on its view, or setting SelectedItemId) asks the ItemSelected handlers first, and the item
// becomes the selected one unless a handler leaves Handled false. Each item's view shows its title and its
// badge's number.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Badge;

namespace Google.Android.Material.Navigation
{
    [Register("com/google/android/material/navigation/NavigationBarView")]
    public abstract class NavigationBarView : FrameLayout
    {
        private const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        private readonly NavigationMenu _menu = new NavigationMenu();
        private readonly Dictionary<int, BadgeDrawable> _badges = new Dictionary<int, BadgeDrawable>();
        private int _selectedItemId = View.NoId;

        protected NavigationBarView(Context context) : base(context)
        {
        }

        protected NavigationBarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var menu = ResourceTable.ResolveReference(attrs?.GetAttributeValue(AppNamespace, "menu"));
            if (menu != 0)
                InflateMenu(menu);
        }

        /// <summary>
        /// defStyleAttr is ignored here, unlike the library, which styles the bar from it.
        /// </summary>
        protected NavigationBarView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected NavigationBarView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IMenu Menu => _menu;

        public int SelectedItemId
        {
            get => _selectedItemId;
            set
            {
                var item = _menu.FindItem(value);
                if (item == null)
                    return;
                var args = new ItemSelectedEventArgs(true, item);
                ItemSelected?.Invoke(this, args);
                if (args.Handled)
                    Select(value);
            }
        }

        public void InflateMenu(int resId)
        {
            if (!ResourceTable.TryGetName(resId, out _, out var name))
                return;
            var path = ResourceTable.FindFile("menu", name);
            if (path == null)
                return;
            // Only item elements and their id and title are read, so icons and the enabled,
            // visible and checkable attributes are dropped. There is no cap on the item count,
            // whereas BottomNavigationView throws beyond five items.
            foreach (var element in XDocument.Load(path).Root.Descendants())
            {
                if (element.Name.LocalName != "item")
                    continue;
                var id = ResourceTable.ResolveReference((string)element.Attribute(XName.Get("id", LayoutInflater.AndroidNamespace)));
                var title = (string)element.Attribute(XName.Get("title", LayoutInflater.AndroidNamespace));
                // Each item is a view of the item's id on the bar, its title and its badge in it; a tap on it
                // selects the item.
                var itemView = new FrameLayout(Context) { Id = id };
                var label = new TextView(Context);
                itemView.AddView(label);
                itemView.AddView(new TextView(Context) { Visibility = ViewStates.Gone });
                itemView.Click += (_, _) => SelectedItemId = id;
                AddView(itemView);
                _menu.Add(new NavigationMenuItem(id, title, label));
            }
            if (_selectedItemId == View.NoId && _menu.Size() > 0)
                Select(_menu.GetItem(0).ItemId);
        }

        private void Select(int itemId)
        {
            _selectedItemId = itemId;
            for (var i = 0; i < _menu.Size(); i++)
                _menu.GetItem(i).SetChecked(_menu.GetItem(i).ItemId == itemId);
        }

        public BadgeDrawable GetOrCreateBadge(int menuItemId)
        {
            if (!_badges.TryGetValue(menuItemId, out var badge))
                _badges[menuItemId] = badge = new BadgeDrawable((FindViewById(menuItemId) as ViewGroup)?.GetChildAt(1) as TextView);
            return badge;
        }

        public void RemoveBadge(int menuItemId)
        {
            if (_badges.Remove(menuItemId, out var badge))
                badge.SetVisible(false);
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        private sealed class NavigationMenu : Java.Lang.Object, IMenu
        {
            private readonly List<IMenuItem> _items = new List<IMenuItem>();

            internal void Add(IMenuItem item) => _items.Add(item);

            public IMenuItem FindItem(int id) => _items.Find(item => item.ItemId == id);

            public IMenuItem GetItem(int index) => _items[index];

            public int Size() => _items.Count;
        }

        private sealed class NavigationMenuItem : Java.Lang.Object, IMenuItem
        {
            private readonly TextView _label;

            internal NavigationMenuItem(int itemId, string title, TextView label)
            {
                ItemId = itemId;
                _label = label;
                SetTitle(title == null ? null : LayoutInflater.ResolveText(title));
            }

            public int ItemId { get; }

            public Java.Lang.ICharSequence TitleFormatted { get; private set; }

            public bool IsChecked { get; private set; }

            public bool IsEnabled { get; private set; } = true;

            public IMenuItem SetChecked(bool @checked)
            {
                IsChecked = @checked;
                return this;
            }

            public IMenuItem SetTitle(Java.Lang.ICharSequence title)
            {
                TitleFormatted = title;
                _label.Text = title?.ToString();
                return this;
            }

            public IMenuItem SetTitle(string title) => SetTitle(title == null ? null : new Java.Lang.String(title));

            public IMenuItem SetEnabled(bool enabled)
            {
                // Only the flag changes: the item's view still takes taps and selects the item,
                // whereas on Android a disabled item's view is disabled.
                IsEnabled = enabled;
                return this;
            }
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    [Register("com/google/android/material/bottomnavigation/BottomNavigationView")]
    public class BottomNavigationView : Google.Android.Material.Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }

        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected BottomNavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
