namespace Common.DravotoDialogs
{
    /// <summary>
    /// The host's notification dialog. Returns once the user has dismissed it.
    /// </summary>
    public interface INotifyDialogShower
    {
        void ShowNotifyDialog(string message);
    }
}
