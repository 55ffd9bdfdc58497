using System.ComponentModel;

namespace Sage.LANRENO.MvvmInfrastructure.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged on the calling thread.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
