using SwitchApp.ViewModel;

namespace SwitchApp.Class
{
    /// <summary>
    /// A row of the OnOff page lists (groups and lamps)
    /// </summary>
    public abstract class OnOffItemBase : BaseViewModel
    {
        private string name;
        private bool isSelected;

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(); }
        }

        public abstract int Id { get; }
    }
}
