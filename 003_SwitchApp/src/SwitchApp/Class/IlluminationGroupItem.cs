/*
 * A selectable lamp row. Its name is read from the device on each access, while the colours and
 * the selection are separate notifying fields.
 */
using SwitchApp.Devices;
using SwitchApp.ViewModel;
using Xamarin.Forms;

namespace SwitchApp.Class
{
    /// <summary>
    /// A row of EditGroupPage; its colours follow the selection
    /// </summary>
    public class IlluminationGroupItem : BaseViewModel
    {
        private Color backgroundColor;
        private Color textColor;
        private bool isSelected;

        public IlluminationGroupItem(SingleDevice device)
        {
            UnderlyingDevice = device;
        }

        public SingleDevice UnderlyingDevice { get; private set; }

        public string Name
        {
            // This raises no change notification, so a renamed device shows its new name only when
            // the binding reads it again.
            get { return UnderlyingDevice.Name; }
        }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; RaisePropertyChanged(); }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; RaisePropertyChanged(); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            // Setting IsSelected does not touch the colours here; whatever changes the selection
            // must set them too.
            set { isSelected = value; RaisePropertyChanged(); }
        }
    }
}
