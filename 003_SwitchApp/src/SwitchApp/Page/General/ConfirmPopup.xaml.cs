/*
 * Shows a modal popup with a title and two buttons, and turns the user's answer into an awaitable
 * bool. Show builds the popup and subscribes to its two private events. It then pushes the popup,
 * waits for the first answer and pops the popup again. Accept yields true; the cancel button or a
 * tap on the background yields false.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SwitchApp.Tools.Style;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.General
{
    /// <summary>
    /// Defines the <see cref="ConfirmPopup" />
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPopup : PopupPage
    {
        #region Attributes

        /// <summary>
        /// Private, so only Show can subscribe; raised by OnClose and by background taps.
        /// </summary>
        private event System.EventHandler OnCancel;

        private event System.EventHandler OnAccept;

        #endregion

        #region Constructor

        /// <summary>
        /// Labels default to "Ok" and "Cancel"; the two buttons get the blue and black styles.
        /// </summary>
        public ConfirmPopup(string title, string lblOk = "Ok", string lblCancel = "Cancel")
        {
            InitializeComponent();

            this.lblTitle.Text = title;
            this.btnOk.Text = lblOk;
            this.btnCancel.Text = lblCancel;

            Styler.GetInstance().MakeupButton(btnOk, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnCancel, Styler.ButtonStyle.Black);

        }

        #endregion

        #region Methods

        private void OnClose(object sender, System.EventArgs e)
        {
            this.OnCancel?.Invoke(this, new System.EventArgs());
        }

        protected override bool OnBackgroundClicked()
        {
            this.OnCancel?.Invoke(this, new System.EventArgs());
            // Returning false tells the popup library not to close the popup itself, so Show's
            // PopAsync stays the only place it is removed.
            return false;
        }

        private void OnOk(object sender, System.EventArgs e)
        {
            this.OnAccept?.Invoke(this, new System.EventArgs());
        }

        public static async Task<bool> Show(string title, string lblOk = "Ok", string lblCancel = "Cancel")
        {
            TaskCompletionSource<bool> tsc = new TaskCompletionSource<bool>();

            ConfirmPopup popup = new ConfirmPopup(title, lblOk, lblCancel);


            popup.OnAccept += (sender, e) =>
            {
                // TrySetResult instead of SetResult, so only the first answer counts and later
                // taps before the pop are ignored rather than throwing.
                tsc.TrySetResult(true);
            };

            popup.OnCancel += (sender, e) =>
            {
                tsc.TrySetResult(false);
            };

            await PopupNavigation.PushAsync(popup);

            bool result = await tsc.Task;

            // The popup is removed only after an answer arrives.
            await PopupNavigation.PopAsync();

            return result;

        }

        #endregion
    }
}
