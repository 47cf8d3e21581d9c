/*
 * Minimal page contract for PageStack entries: their shared stack and closing.
 */
namespace Sysavan.Core
{
    public interface IPage
    {
        PageStack stack { get; }

        void Close();
    }
}
