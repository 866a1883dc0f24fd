namespace Lanmerio.Android.SupportChat
{
    /// <summary>
    /// Marks the chat's content rows (dates, messages, statuses): the layout manager keeps their own
    /// width and the item decoration spaces them.
    /// </summary>
    public interface IChatContentView
    {
    }
}
