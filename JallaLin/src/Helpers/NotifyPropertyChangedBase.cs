using System.ComponentModel;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Base of the view models and commands: raises PropertyChanged for the named property.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void SetPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
