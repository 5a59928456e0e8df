/*
 * Eight bindable picker values, each a two-item collection of hour string then minute string,
 * grouped as four start/end pairs numbered 01 to 04. SetTimePicker routes a value by index 1 to 8:
 * odd indexes are starts and even indexes are ends, so indexes 2k-1 and 2k form pair k. Setters
 * replace the whole collection and raise PropertyChanged, which is how bound pickers learn of a
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SwitchApp.ViewModel
{
    public class DateTimeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// St and En are the start and end of the same numbered pair. The setter notifies even when
        /// the same collection is assigned again.
        /// </summary>
        private ObservableCollection<Object> _pickerDateSt01;
        public ObservableCollection<Object> PickerDateSt01
        {
            get { return _pickerDateSt01; }
            set { _pickerDateSt01 = value; RaisePropertyChanged("PickerDateSt01"); }
        }

        private ObservableCollection<Object> _pickerDateEn01;
        public ObservableCollection<Object> PickerDateEn01
        {
            get { return _pickerDateEn01; }
            set { _pickerDateEn01 = value; RaisePropertyChanged("PickerDateEn01"); }
        }

        private ObservableCollection<Object> _pickerDateSt02;
        public ObservableCollection<Object> PickerDateSt02
        {
            get { return _pickerDateSt02; }
            set { _pickerDateSt02 = value; RaisePropertyChanged("PickerDateSt02"); }
        }
        private ObservableCollection<Object> _pickerDateEn02;
        public ObservableCollection<Object> PickerDateEn02
        {
            get { return _pickerDateEn02; }
            set { _pickerDateEn02 = value; RaisePropertyChanged("PickerDateEn02"); }
        }
        private ObservableCollection<Object> _pickerDateSt03;
        public ObservableCollection<Object> PickerDateSt03
        {
            get { return _pickerDateSt03; }
            set { _pickerDateSt03 = value; RaisePropertyChanged("PickerDateSt03"); }
        }
        private ObservableCollection<Object> _pickerDateEn03;
        public ObservableCollection<Object> PickerDateEn03
        {
            get { return _pickerDateEn03; }
            set { _pickerDateEn03 = value; RaisePropertyChanged("PickerDateEn03"); }
        }
        private ObservableCollection<Object> _pickerDateSt04;
        public ObservableCollection<Object> PickerDateSt04
        {
            get { return _pickerDateSt04; }
            set { _pickerDateSt04 = value; RaisePropertyChanged("PickerDateSt04"); }
        }
        private ObservableCollection<Object> _pickerDateEn04;
        public ObservableCollection<Object> PickerDateEn04
        {
            get { return _pickerDateEn04; }
            set { _pickerDateEn04 = value; RaisePropertyChanged("PickerDateEn04"); }
        }

        /// <summary>
        /// Called only by the property setters, with the property name as a string literal.
        /// </summary>
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTimeViewModel()
        {


            // All eight properties start out sharing this one collection. Changing its items in
            // place would show in all eight, so later updates assign a new collection instead.
            ObservableCollection<Object> defaultDate = new ObservableCollection<Object> { "00", "00" };

            PickerDateSt01 = defaultDate;
            PickerDateEn01 = defaultDate;
            PickerDateSt02 = defaultDate;
            PickerDateEn02 = defaultDate;
            PickerDateSt03 = defaultDate;
            PickerDateEn03 = defaultDate;
            PickerDateSt04 = defaultDate;
            PickerDateEn04 = defaultDate;
        }

        /// <summary>
        /// Example: index 5 sets PickerDateSt03 to {hour, min}, and index 4 sets PickerDateEn02. An
        /// index outside 1 to 8 matches no case, so nothing changes and nothing is notified. The
        /// strings are stored as passed, without padding or checks.
        /// </summary>
        public void SetTimePicker(string hour, string min, int index)
        {
            // A fresh collection for each call, so the updated picker shares nothing with the
            // others.
            ObservableCollection<Object> setHour = new ObservableCollection<object> { hour , min };

            switch (index)
            {
                case 1:
                    PickerDateSt01 = setHour;
                    break;
                case 2:
                    PickerDateEn01 = setHour;
                    break;
                case 3:
                    PickerDateSt02 = setHour;
                    break;
                case 4:
                    PickerDateEn02 = setHour;
                    break;
                case 5:
                    PickerDateSt03 = setHour;
                    break;
                case 6:
                    PickerDateEn03 = setHour;
                    break;
                case 7:
                    PickerDateSt04 = setHour;
                    break;
                case 8:
                    PickerDateEn04 = setHour;
                    break;
            }
        }
    }
}
