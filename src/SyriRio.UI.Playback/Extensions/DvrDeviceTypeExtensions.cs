/*
 * Maps each known DVR device type to the icon shown for it, testing for each type in turn.
 */
namespace SyriRio.UI.Playback.Extensions
{
  using SyriRio.Elx;

  /// <summary>
  /// <see cref="SyriRio.Elx.DvrDeviceType" />
  /// </summary>
  public static class DvrDeviceTypeExtensions
  {
    /// <summary>
    /// Gets the pack icon kind.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>Pack Icon Kind</returns>
    public static PackIconKind GetPackIconKind(this DvrDeviceType type)
    {
      if (type == DvrDeviceType.V700)
      {
        return PackIconKind.Tablet;
      }
      else if (type == DvrDeviceType.M500)
      {
        return PackIconKind.RoundedRectangleOutline;
      }
      else if (type == DvrDeviceType.V300)
      {
        return PackIconKind.ClosedCaption;
      }
      else if (type == DvrDeviceType.M200)
      {
        return PackIconKind.TabletAndroid;
      }
      else if (type == DvrDeviceType.Mjay)
      {
        return PackIconKind.Video;
      }
      else if (type == DvrDeviceType.Vista)
      {
        return PackIconKind.Car;
      }
      else
      {
        // Any device type not matched above gets a help icon.
        return PackIconKind.HelpCircle;
      }
    }
  }
}
