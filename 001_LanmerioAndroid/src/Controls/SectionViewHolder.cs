using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// A section header row; Title is the text view with the given id inside it.
    /// </summary>
    public class SectionViewHolder : RecyclerView.ViewHolder
    {
        public SectionViewHolder(View view, int textResourceId) : base(view)
        {
            Title = view.FindViewById<TextView>(textResourceId);
        }

        public TextView Title { get; }
    }
}
