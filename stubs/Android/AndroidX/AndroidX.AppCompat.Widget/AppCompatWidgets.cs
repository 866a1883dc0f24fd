// Stand-in for the Android host (AndroidX AppCompat): the AppCompat widgets (the framework widgets with
// AppCompat's tinting, which this host does not draw), Toolbar and SearchView. SearchView keeps its query:
// SetQuery raises QueryTextChange, and with submit QueryTextSubmit.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatTextView")]
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context)
        {
        }

        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatButton")]
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatEditText")]
    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatAutoCompleteTextView")]
    public class AppCompatAutoCompleteTextView : AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context context) : base(context)
        {
        }

        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatCheckBox")]
    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context)
        {
        }

        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatRadioButton")]
    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context)
        {
        }

        public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatImageView")]
    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatImageButton")]
    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatSeekBar")]
    public class AppCompatSeekBar : SeekBar
    {
        public AppCompatSeekBar(Context context) : base(context)
        {
        }

        public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatSpinner")]
    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context)
        {
        }

        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/LinearLayoutCompat")]
    public class LinearLayoutCompat : LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context)
        {
        }

        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected LinearLayoutCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/Toolbar")]
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var title = attrs?.GetAttributeValue(null, "title");
            if (title != null)
                Title = LayoutInflater.ResolveText(title);
        }

        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        /// <summary>
        /// This stub always gives null. AndroidX's Toolbar creates its menu on first access and
        /// never returns null here.
        /// </summary>
        public IMenu Menu => null;

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        /// <summary>Stand-in-only: the navigation (up) button tapped.</summary>
        public void PerformNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) => View = view;

            public View View { get; }
        }
    }

    [Register("androidx/appcompat/widget/SearchView")]
    public class SearchView : LinearLayoutCompat
    {
        private AppCompatAutoCompleteTextView _searchText;
        private string _oldQuery = string.Empty;

        public SearchView(Context context) : base(context)
        {
            Init(context);
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
            var hint = attrs?.GetAttributeValue(null, "queryHint");
            if (hint != null)
                QueryHint = LayoutInflater.ResolveText(hint);
        }

        public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The views of AppCompat's search layout that the code looks up: the magnifier and the query field
        /// (an auto-complete field with the search action key). Typing raises QueryTextChange when the text
        /// differs from the last; the action key submits.
        /// </summary>
        private void Init(Context context)
        {
            AddView(new ImageView(context) { Id = AndroidX.AppCompat.Resource.Id.search_mag_icon });
            _searchText = new AppCompatAutoCompleteTextView(context) { Id = AndroidX.AppCompat.Resource.Id.search_src_text, ImeOptions = Android.Views.InputMethods.ImeAction.Search };
            _searchText.TextChanged += (sender, e) =>
            {
                if (_searchText.Text != _oldQuery)
                    QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, _searchText.Text));
                _oldQuery = _searchText.Text;
            };
            _searchText.SetOnEditorActionListener(new SubmitListener(this));
            AddView(_searchText);
        }

        public string Query => _searchText.Text;

        public string QueryHint
        {
            get => _searchText.Hint;
            set => _searchText.Hint = value;
        }

        /// <summary>
        /// Here this only stores the flag. On a device, setting it collapses or expands the view,
        /// and setting it to true with a query present clears the query instead.
        /// </summary>
        public bool Iconified { get; set; } = true;

        public Android.Views.InputMethods.ImeAction ImeOptions
        {
            get => _searchText.ImeOptions;
            set => _searchText.ImeOptions = value;
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        /// <summary>
        /// This stub never raises Close. On a device it comes when the close button is tapped with
        /// an empty query to collapse the view.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// The cursor stays where the text field puts it. AndroidX's setQuery also moves the
        /// selection to the end of the new query.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            _searchText.Text = query;
            if (submit)
                SubmitQuery();
        }

        /// <summary>A query with more than spaces in it is submitted.</summary>
        private void SubmitQuery()
        {
            // This stub ignores what a handler leaves in Handled. On a device, a submit handler
            // that leaves it false makes the view start its configured search, hide the keyboard
            // and dismiss suggestions.
            if (Query.Trim().Length > 0)
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
        }

        private sealed class SubmitListener : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            private readonly SearchView _searchView;

            public SubmitListener(SearchView searchView) => _searchView = searchView;

            public bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                _searchView.SubmitQuery();
                return true;
            }
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; }
        }

        [Register("androidx/appcompat/widget/SearchView$OnQueryTextListener")]
        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);

            bool OnQueryTextSubmit(string query);
        }
    }
}

namespace AndroidX.AppCompat
{
    /// <summary>Stand-in for AppCompat's own resource ids (androidx.appcompat.R): on a device a library's ids are
    /// the app's, so a name the app's resources give an id takes that id, else AppCompat's.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public static readonly int action_bar_title = AppId("action_bar_title", 2131361850);
            public static readonly int search_src_text = AppId("search_src_text", 2131362555);
            public static readonly int search_mag_icon = AppId("search_mag_icon", 2131362553);

            private static int AppId(string name, int id) => Android.Content.Res.ResourceTable.GetId("id", name) is var app and not 0 ? app : id;
        }
    }
}
