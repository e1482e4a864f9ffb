/*
 * Gives view models one helper that raises PropertyChanged with the given property name, and does
 * nothing when no handler is subscribed.
 */
using System.ComponentModel;

namespace Monetization.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
