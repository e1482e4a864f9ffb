namespace ProductUpdater.Services
{
    /// <summary>
    /// A notification window's view model; Notify shows it, if it has something to show. Called on the UI thread.
    /// </summary>
    public interface INotifier
    {
        void Notify();
    }
}
