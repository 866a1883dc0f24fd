/*
 * Maps each order status to a background color and a text color through two switch statements over
 * the same eight statuses. A status's background and text colors are found in the two methods
 * under the same case. Each method falls back to black for any status it does not list.
 */
using Android.Graphics;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Android.Profile.Orders.Extensions
{
  public static class OrderConverterExtensions
  {
    /// <summary>
    /// Color.Rgb builds an opaque color with alpha 255. Any status not named here, including an
    /// integer cast to the enum, takes the default branch and returns black.
    /// </summary>
    public static Color GetBackgroundArgb(this CustomerStatus status)
    {
      switch (status)
      {
        case CustomerStatus.CustomerCanceled:
          return Color.Rgb(240, 242, 245);
        case CustomerStatus.CourierDelivered:
          return Color.Rgb(0, 152, 95);
        case CustomerStatus.CustomerConfirm:
          return Color.Rgb(229, 250, 225);
        case CustomerStatus.OrderCompleted:
          return Color.Rgb(11, 115, 219);
        case CustomerStatus.NewOrder:
          return Color.Rgb(226, 238, 251);
        case CustomerStatus.OrderCanceled:
          return Color.Rgb(240, 100, 0);
        case CustomerStatus.InProcess:
          return Color.Rgb(255, 236, 222);
        case CustomerStatus.Paid:
          return Color.Rgb(255, 149, 1);
        default:
          return Color.Rgb(0, 0, 0);
      }
    }

    /// <summary>
    /// Has the same case list as GetBackgroundArgb. Four statuses get white text: CourierDelivered,
    /// OrderCompleted, OrderCanceled and Paid.
    /// </summary>
    public static Color GetTextArgb(this CustomerStatus status)
    {
      switch (status)
      {
        case CustomerStatus.CustomerCanceled:
          return Color.Rgb(99, 108, 120);
        case CustomerStatus.CourierDelivered:
          return Color.Rgb(255, 255, 255);
        case CustomerStatus.CustomerConfirm:
          return Color.Rgb(0, 152, 95);
        case CustomerStatus.OrderCompleted:
          return Color.Rgb(255, 255, 255);
        case CustomerStatus.NewOrder:
          return Color.Rgb(11, 115, 219);
        case CustomerStatus.OrderCanceled:
          return Color.Rgb(255, 255, 255);
        case CustomerStatus.InProcess:
          return Color.Rgb(240, 100, 0);
        case CustomerStatus.Paid:
          return Color.Rgb(255, 255, 255);
        default:
          return Color.Rgb(0, 0, 0);
      }
    }
  }
}
