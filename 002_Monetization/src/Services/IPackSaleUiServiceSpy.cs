/*
 * Exposes the container that PackSaleUiService built, which is null before InitializeViewModels
 * runs.
 */
using Monetization.ViewModels;

namespace Monetization.Services
{
    public interface IPackSaleUiServiceSpy
    {
        IPackStateViewModel ContainerViewModel { get; }
    }
}
