/*
 * Texts given to EnterKeyViewModel: its prompt and instructions, the messages for failed key
 * checks, a thank-you, and what to do when a check fails.
 */
namespace Monetization.Services.TextProviders
{
    public interface IKeyValidationTextProvider
    {
        string EnterKeyOrEmailText { get; }
        string KeyInstructionsText { get; }
        string KeyHasExpiredText { get; }
        string IllegalKeyText { get; }
        string HasAlreadyBeenActivatedText { get; }
        string ThankYouText { get; }
        string UnsuccessfulCaseHandlingInstructionsText { get; }
    }
}
