using System.Collections.Generic;

namespace _belleno.Common
{
    /// <summary>
    /// Routes alerts to the platform IMessage service; Show is async but awaits nothing, so callers
    /// resume before the alert finishes.
    /// </summary>
    public class Messages
    {
        public async System.Threading.Tasks.Task Show(string text, bool vibrate = false, Enums.ETypeAlert type = Enums.ETypeAlert.Warning, int seconds = 1, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(text, vibrate, type, seconds,closeOthersPopUpAfter, closeOthersPopUpBefore);
        }

        public async System.Threading.Tasks.Task Show(List<string> errors, bool vibrate = false, Enums.ETypeAlert type = Enums.ETypeAlert.Warning, int seconds = 1, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(errors, vibrate, type, seconds, closeOthersPopUpAfter, closeOthersPopUpBefore);
        }

        /// <summary>
        /// Form used by the services: error vibrates, cancel closes the other popups after the
        /// alert.
        /// </summary>
        public async System.Threading.Tasks.Task Show(string msg, bool error, Enums.ETypeAlert typeAlert, int timeSnack, bool cancel)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(msg, error, typeAlert, timeSnack, cancel, false);
        }

        /// <summary>
        /// Form used by the e-mail sending: closePopUp closes the popup on top (the loading) before
        /// the alert shows, and addAlert also stores the lines as alerts.
        /// </summary>
        public async System.Threading.Tasks.Task Show(List<string> errors, Enums.ETypeAlert eTypeAlert, bool openVibrate, bool addAlert, bool closePopUp)
        {
            if (addAlert)
                new _belleno.Repository.RepositoryLogApp().Add(errors);
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(errors, openVibrate, eTypeAlert, 1, false, closePopUp);
        }

        /// <summary>
        /// Shorthand that always vibrates and shows a one-second warning.
        /// </summary>
        public async System.Threading.Tasks.Task Show(string text)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(text, true, Enums.ETypeAlert.Warning, 1);
        }
    }
}
