/*
 * A bindable item holding an id, a type label, an image name and a display colour. Only the colour
 * setter raises PropertyChanged, so bound views refresh on colour changes but not on changes to
 * the other values.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace SwitchApp.Bluetooth
{
    public class LightningType : INotifyPropertyChanged
    {
        private int id;
        private String type;
        private Color m_myColor;

        /// <summary>
        /// Default constructor
        /// </summary>
        public LightningType()
        {
            // Starts transparent, so an item shows no colour until one is assigned.
            m_myColor = Color.Transparent;
        }

        public String Type
        {
            set { type = value; }
            get { return type; }
        }

        public int Id
        {
            set { id = value; }
            get { return id; }

        }

        /// <summary>
        /// Returns image filename for the mood type
        /// </summary>
        public String ImageName { set; get; }

        public Color MyColor
        {
            set
            {
                m_myColor = value;
                RaisePropertyChanged("MyColor");
            }
            get
            {
                return m_myColor;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
