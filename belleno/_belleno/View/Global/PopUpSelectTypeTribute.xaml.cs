/*
 * Shows a popup list of eight ETypeTribute options as TypeTributeView rows, with the row matching
 * the constructor's type flagged as current. Tapping a row passes it to the public callback and
 * then closes the popup. Cancel plays an animation on the tapped element and closes the popup
 * without calling the callback.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeTribute : ViewBasePopUp
    {
        /// <summary>
        /// Receives the tapped row. If nothing is subscribed, the popup still closes.
        /// </summary>
        public EventHandler<TypeTributeView> CallbackEventHandlerSelectedTypeTribute;
        ETypeTribute _type;
        public PopUpSelectTypeTribute(ETypeTribute type)
        {
            InitializeComponent();
            // Must be set before Load runs, because Load compares every row against it.
            _type = type;
            Load();
        }
        public void Load()
        {
            // At most one row gets IsCurrent true. If _type is none of these eight values, no row
            // is flagged.
            var list = new List<TypeTributeView>
            {
                new TypeTributeView{TypeTribute = ETypeTribute.ExemptFromISS, IsCurrent = _type == ETypeTribute.ExemptFromISS},
                new TypeTributeView{TypeTribute = ETypeTribute.Immune, IsCurrent = _type == ETypeTribute.Immune},
                new TypeTributeView{TypeTribute = ETypeTribute.NoIncidenceMunicipal, IsCurrent = _type == ETypeTribute.NoIncidenceMunicipal},
                new TypeTributeView{TypeTribute = ETypeTribute.NoTributed , IsCurrent = _type == ETypeTribute.NoTributed},
                new TypeTributeView{TypeTribute = ETypeTribute.Withheld,IsCurrent = _type == ETypeTribute.Withheld},
                new TypeTributeView{TypeTribute = ETypeTribute.TaxableInMunicipal,IsCurrent = _type == ETypeTribute.TaxableInMunicipal},
                new TypeTributeView{TypeTribute = ETypeTribute.TaxableOutMunicipal,IsCurrent = _type == ETypeTribute.TaxableOutMunicipal},                                
                new TypeTributeView{TypeTribute = ETypeTribute.TaxableInMunicipalityBorrower, IsCurrent = _type == ETypeTribute.TaxableInMunicipalityBorrower},                                
            };
            LW.ItemsSource = list;
        }
        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TypeTributeView;
            (sender as ListView).SelectedItem = null;
            // Runs before PopAsync, so subscribers handle the choice while the popup is still on
            // the stack.
            CallbackEventHandlerSelectedTypeTribute?.Invoke(this, item);
            await PopupNavigation.Instance.PopAsync();
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // Awaited so the animation finishes before the popup is removed.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
