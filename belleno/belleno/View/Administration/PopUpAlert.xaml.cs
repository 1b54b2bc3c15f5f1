/*
 * Shows a modal alert popup whose body lists message labels, built either from a stored AlertView
 * or from plain texts with an alert type. Constructors bind the alert, size the panel from the
 * stored screen size, and store flags that the cancel handler reads later to reset the main page,
 * pop extra popups and raise CallbackEventHandlerAlert. Back presses are swallowed, and a support
 * tap tries to open WhatsApp.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpAlertDetail : ViewBasePopUp
    {
        private bool _redirectToMain;
        private bool _closeOthersPopUpAfter;
        /// <summary>
        /// Read by CloseBefore, so each constructor must assign it before that call.
        /// </summary>
        private bool _closeOthersPopUpBefore;

        /// <summary>
        /// Raised with null args only from the cancel tap, after the popups are popped.
        /// </summary>
        public EventHandler CallbackEventHandlerAlert;

        public PopUpAlertDetail ()
		{
            InitializeComponent();
            // Leaves a 55-unit margin, so a 400-wide screen gives a 345-wide panel.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 55;
		}

        /// <summary>
        /// A call with only an alert binds here rather than to the overload with optional flags, so
        /// only this path marks the log entry read, and all flags stay false.
        /// </summary>
        public PopUpAlertDetail(AlertView alert)
        {
            InitializeComponent();
            BindingContext = alert;

            if (!alert.Read)
            {
                // Updates the stored log row only; the bound AlertView's Read value is not changed
                // here.
                var repositoryLog = new RepositoryLogApp();
                repositoryLog.UpdateRead(alert.LogAppId);
            }

            // A null or empty API adds nothing; otherwise the label text ends with "- API: " and
            // the name.
            var api = string.IsNullOrEmpty(alert.API) ? "" : $"- API: {alert.API}";

            StackLayoutErrors.Children.Add(new Label { Text = $"{alert.Description.RemoveAPIReference()} {api}", FontSize = 14, TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E"), FontFamily = "Oxygen-Regular" });

            // Background taps don't dismiss, and back presses are blocked, so only the cancel tap
            // closes the popup.
            CloseWhenBackgroundIsClicked = false;
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 55;
        }

        public PopUpAlertDetail(AlertView alert, bool fullMode = false, bool redirectToMain = false, bool vibrate = false, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            InitializeComponent();
            BindingContext = alert;
            _redirectToMain = redirectToMain;
            _closeOthersPopUpAfter = closeOthersPopUpAfter;
            _closeOthersPopUpBefore = closeOthersPopUpBefore;

            // Not awaited, so construction goes on while the earlier popup is popped.
            CloseBefore();

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 55;
            if (fullMode == true)
                StacklayoutPopUp.HeightRequest = Session.DataDeviceAndApp.screenHeight - 30;
            if (vibrate)
                Vibrate.VibrateDevice();

            var api = string.IsNullOrEmpty(alert.API) ? "" : $"- API: {alert.API}";

            StackLayoutErrors.Children.Add(new Label { Text = $"{alert.Description.RemoveAPIReference()} {api}", FontSize = 14, TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E"), FontFamily = "Oxygen-Regular" });

            CloseWhenBackgroundIsClicked = false;
        }

        private async Task CloseBefore()
        {
            if (_closeOthersPopUpBefore)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        public PopUpAlertDetail(List<string> texts, ETypeAlert typeAlert, bool fullMode = false, bool redirectToMain = false, bool vibrate = false, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            InitializeComponent();
            // The new AlertView sets only TypeAlert, so other bindings see default values.
            BindingContext = new AlertView() { TypeAlert = typeAlert };
            _redirectToMain = redirectToMain;
            _closeOthersPopUpAfter = closeOthersPopUpAfter;
            _closeOthersPopUpBefore = closeOthersPopUpBefore;

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 55;

            CloseBefore();

            if (fullMode == true)
                StacklayoutPopUp.HeightRequest = Session.DataDeviceAndApp.screenHeight - 30;
            if (vibrate)
                Vibrate.VibrateDevice();

            // Each text gets its own label; an empty list leaves the body empty.
            foreach (var item in texts)
                StackLayoutErrors.Children.Add(new Label { Text = item.RemoveAPIReference(), FontSize = 14, TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E"), FontFamily = "Oxygen-Regular" });

            CloseWhenBackgroundIsClicked = false;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The main page is replaced before any popups are popped.
            if (_redirectToMain)
                Application.Current.MainPage = new Global.MainPage(EDirectTo.Main);

            // With this flag set and at least two popups stacked, two pops run in total.
            if (_closeOthersPopUpAfter && PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync(true);

            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync(true);

            // The list that opened this alert reloads, so the alert shows as read.
            CallbackEventHandlerAlert?.Invoke(this, null);
        }

        /// <summary>
        /// Returning true consumes the back press, keeping the popup open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private async void TapGestureRecognizerSendMessageSupport_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                // Any exception from the launch is caught and shown to the user as a message.
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=+550000000000"));
            }
            catch
            {
                await _messages.Show("Não foi possível abrir o whatsApp. Tente novamente");
            }
        }
	}
}
