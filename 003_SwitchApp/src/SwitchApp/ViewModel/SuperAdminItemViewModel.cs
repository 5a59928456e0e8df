/*
 * Holds a single "check all" flag and passes every later change to a callback given at
 * construction.
 */
using System;

namespace SwitchApp.ViewModel
{
    public class SuperAdminItemViewModel : BaseViewModel
    {
        private bool isAllChecked;
        public bool IsAllChecked
        {
            get
            {
                return isAllChecked;
            }
            set
            {
                isAllChecked = value;
                onAllCheckChanged?.Invoke(value);
                RaisePropertyChanged("IsAllChecked");
            }
        }

        private Action<bool> onAllCheckChanged;

        public SuperAdminItemViewModel(Action<bool> onAllCheckChanged)
        {
            // This runs before the callback is stored, so the initial false is not passed to it.
            IsAllChecked = false;
            this.onAllCheckChanged = onAllCheckChanged;
        }
    }
}
