/*
 * A view model exposing a readable and settable visibility flag.
 */
namespace Common.ViewModels
{
    public interface IViewModelWithVisibility
    {
        bool IsVisible { get; set; }
    }
}
