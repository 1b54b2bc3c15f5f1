/*
 * Shows a popup listing the Salesman and Administrator profiles and marks the one passed in as
 * current. Tapping a row closes the popup and then passes that row's ProfileView to any
 * subscriber; cancel closes it without a callback.
 */
using System;
using System.Collections.Generic;
using static _belleno.Common.Enums;
using _belleno.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Model.Global;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectProfile : ViewBasePopUp
    {
        //Variavel criada para tratar o objeto bbombado na  view
        public EventHandler<ProfileView> CallbackEventHandlerSelectedProfile;
        private readonly EProfile _profile;

        public PopUpSelectProfile(EProfile profile)
        {
            // Must run before Load, because Load fills the LW list created by the XAML.
            InitializeComponent();
            _profile = profile;
            Load();
        }

        public void Load()
        {
            // At most one entry gets IsCurrent; for any other profile value, neither is marked.
            List<ProfileView> profileViews = new List<ProfileView>() 
            { 
                new ProfileView() 
                {
                    Profile = EProfile.Salesman,
                    ProfileDescription = EProfile.Salesman.GetEnumDescription(),
                    IsCurrent = _profile == EProfile.Salesman
                },
                new ProfileView() 
                {
                    Profile = EProfile.Administrator,
                    ProfileDescription = EProfile.Administrator.GetEnumDescription(),
                    IsCurrent = _profile == EProfile.Administrator
                }
            };
            LW.ItemsSource = profileViews;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ProfileView data = e.Item as ProfileView;
            (sender as ListView).SelectedItem = null;
            // The popup is popped before the callback runs, so a subscriber acts after it is gone.
            await PopupNavigation.Instance.PopAsync();
            CallbackEventHandlerSelectedProfile?.Invoke(this, data);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // Awaited first, so the animation ends before the popup closes.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
