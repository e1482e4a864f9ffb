namespace ProductUpdater.Services
{
    public interface INotifierProvider
    {
        /// <summary>The notifier whose turn it is, or null when there is none.</summary>
        INotifier GetNext();
    }
}
