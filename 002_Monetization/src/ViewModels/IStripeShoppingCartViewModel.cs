/*
 * Card checkout events only. PackSaleUiService.ShowStripeShoppingCart subscribes each one and
 * takes the payment info or the offer out of the event args, while events without parameters go
 * straight to handler methods.
 */
using System;
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface IStripeShoppingCartViewModel
    {
        event EventHandler<PayButtonClickedEventArgs> OnPayButtonClicked;
        event EventHandler<PayWithPayPalButtonClickedEventArgs> OnPayWithPayPalButtonClicked;
        event Action ClosePressed;
        event Action CardPreCheckFail;
        event EventHandler<SuccessfulPaymentEventArgs> PaymentProcessSuccessful;
        event EventHandler<PayPalOpenedEventArgs> PayPalTabOpened;
        event Action PayPalTabClosed;
        event Action PaymentProcessFail;
    }
}
