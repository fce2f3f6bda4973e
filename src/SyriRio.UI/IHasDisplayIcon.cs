namespace SyriRio.UI
{
    /// <summary>
    /// A page that names the icon shown for it, as NavButton binds it.
    /// </summary>
    public interface IHasDisplayIcon
    {
        PackIconKind Icon { get; }
    }
}
