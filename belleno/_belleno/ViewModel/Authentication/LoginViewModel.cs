using _belleno.Common;
using System.ComponentModel;

namespace _belleno.ViewModel.Authentication
{
    /// <summary>
    /// Login screen: password masking (with the eye icon that shows the other state) and the app
    /// version.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _IsPassword = true;
        public bool IsPassword
        {
            get => _IsPassword;
            set
            {
                _IsPassword = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPassword)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageVisibility)));
            }
        }

        /// <summary>
        /// Material glyph: "visibility" while the password is masked, "visibility_off" while shown.
        /// </summary>
        public string ImageVisibility => IsPassword ? "\ue8f4" : "\ue8f5";

        public string Version => Session.DataDeviceAndApp?.appVersion;
    }
}
