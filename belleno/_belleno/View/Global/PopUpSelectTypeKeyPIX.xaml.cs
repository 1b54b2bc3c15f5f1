/*
 * Shows a popup list of PIX key types, marks the type passed to the constructor as current, and
 * reports the user's choice through a callback. The constructor stores that type before calling
 * Load, because each entry's IsCurrent flag compares against it. Tapping an entry closes the popup
 * first and then raises CallbackEventHandlerSelectedTypeKeyPIX. Cancel closes the popup without
 * raising it.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using static _belleno.Common.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSelectTypeKeyPIX : ViewBasePopUp
    {
        /// <summary>
        /// Subscribers get the tapped entry, or null if the tapped item is not a TypeKeyPIXView.
        /// </summary>
        public EventHandler<TypeKeyPIXView> CallbackEventHandlerSelectedTypeKeyPIX;
        ETypeKeyPIX _type;

        public PopUpSelectTypeKeyPIX(ETypeKeyPIX type)
		{
			InitializeComponent ();
            // This must be assigned before Load runs, or every IsCurrent flag would be compared
            // against the enum's default value.
            _type = type;
            Load();
        }

        public void Load()
        {
            var ListaTypeKeyPIXView = new List<TypeKeyPIXView>()
            {
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.NaturalPerson,         TypeKeyPIXDetail = ETypeKeyPIX.NaturalPerson.GetEnumDescription(),        IsCurrent = _type == ETypeKeyPIX.NaturalPerson},
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.LegalEntity,           TypeKeyPIXDetail = ETypeKeyPIX.LegalEntity.GetEnumDescription(),          IsCurrent = _type == ETypeKeyPIX.LegalEntity},
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.Phone,                 TypeKeyPIXDetail = ETypeKeyPIX.Phone.GetEnumDescription(),                IsCurrent = _type == ETypeKeyPIX.Phone},
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.Random,                TypeKeyPIXDetail = ETypeKeyPIX.Random.GetEnumDescription(),               IsCurrent = _type == ETypeKeyPIX.Random},
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.Mail,                  TypeKeyPIXDetail = ETypeKeyPIX.Mail.GetEnumDescription(),                 IsCurrent = _type == ETypeKeyPIX.Mail},
                new TypeKeyPIXView(){TypeKeyPIX = ETypeKeyPIX.Without,               TypeKeyPIXDetail = ETypeKeyPIX.Without.GetEnumDescription(),              IsCurrent = _type == ETypeKeyPIX.Without},
            };

            // There are six fixed entries. At most one of them is current, and none is if the
            // given type matches no entry.
            LW.ItemsSource = ListaTypeKeyPIXView;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TypeKeyPIXView;
            (sender as ListView).SelectedItem = null; 
            await PopupNavigation.Instance.PopAsync(true);
            CallbackEventHandlerSelectedTypeKeyPIX?.Invoke(this, item);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The cancel animation finishes before the popup is dismissed.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
