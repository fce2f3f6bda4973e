namespace SyriRio.UI
{
    /// <summary>
    /// The icons the program names; None (the default) shows no icon.
    /// </summary>
    public enum PackIconKind
    {
        None,
        Car,
        ClosedCaption,
        HelpCircle,
        RoundedRectangleOutline,
        SpeedometerSlow,
        Tablet,
        TabletAndroid,
        Video
    }
}
