using System.Threading.Tasks;

namespace SyriRio.UI
{
    /// <summary>
    /// A page that may refuse to be left; NavButton switches away only when the answer is true.
    /// </summary>
    public interface IConfirmDiactivation
    {
        Task<bool> ConfirmDeactivation();
    }
}
