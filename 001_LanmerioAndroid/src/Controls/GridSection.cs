namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// A header in a sectioned grid: its title, the base-adapter position it comes before, and
    /// the position it takes in the sectioned list.
    /// </summary>
    public class GridSection
    {
        public int FirstPosition { get; set; }

        public int SectionedPosition { get; set; }

        public string Title { get; set; }
    }
}
