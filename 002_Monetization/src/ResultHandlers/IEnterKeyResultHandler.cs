namespace Monetization.ResultHandlers
{
    /// <summary>
    /// Receives the key typed in the key entry panel and its links.
    /// </summary>
    public interface IEnterKeyResultHandler
    {
        void HandleKeyChanged(string key);

        void HandleEnteredKeyAccept(string key);

        void HandleGetKeyLink();

        void HandleReactivateKeyLink(string key);

        void HandleGetFreeKeyLink(string key);
    }
}
