/*
 * Base view model. RaisePropertyChanged notifies bindings and takes the calling property's name
 * when none is passed. Dispose is an empty virtual hook.
 */
using System.ComponentModel;

using Acr.UserDialogs;

namespace SwitchApp.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
        }
    }
}
