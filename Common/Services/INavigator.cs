namespace Common.Services
{
    /// <summary>
    /// The host's window navigation.
    /// </summary>
    public interface INavigator
    {
        void CloseByInstance(object viewModel);

        /// <summary>
        /// Opens the view of a view model and returns at once.
        /// </summary>
        void Show(object viewModel);

        /// <summary>
        /// Opens the view of a view model and returns when it is closed.
        /// </summary>
        void ShowDialog(object viewModel);
    }
}
