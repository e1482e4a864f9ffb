/*
 * Close callback that PackSaleUiService calls on close and after the success dialog.
 */
namespace Monetization.ResultHandlers
{
    public interface ICloseHandler
    {
        void HandleClose();
    }
}
