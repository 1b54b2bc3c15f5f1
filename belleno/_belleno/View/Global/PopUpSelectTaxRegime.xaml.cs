/*
 * Shows a popup list of twelve fixed tax regimes, flags the one passed to the constructor as
 * current, and closes after a choice or a cancel. A tap on a row sends the tapped item to any
 * subscriber of the callback and then closes the popup. Cancel plays an animation and closes
 * without calling the callback.
 */
#region

using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTaxRegime : ViewBasePopUp
    {
        /// <summary>
        /// Subscribers get the tapped TaxRegimeView. It is null-checked at invoke, so the popup
        /// also works with no subscriber.
        /// </summary>
        public EventHandler<TaxRegimeView> CallbackEventHandlerSelectedTaxRegime;
        private readonly ETaxRegime _type;

        public PopUpSelectTaxRegime(ETaxRegime type)
        {
            // This must run before Load, because Load assigns to LW, which is created here.
            InitializeComponent();
            _type = type;
            Load();
        }

        public void Load()
        {
            // Each IsCurrent compares against _type, so at most one row is flagged. For example,
            // with type Real only the seventh row is current. A regime not in this list leaves
            // every row unflagged. List order is display order.
            var source = new List<TaxRegimeView>
            {
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.MicroMucipal,
                    IsCurrent = _type == ETaxRegime.MicroMucipal
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.Estimated,
                    IsCurrent = _type == ETaxRegime.Estimated
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.ProfessionalSociety,
                    IsCurrent = _type == ETaxRegime.ProfessionalSociety
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.Cooperative,
                    IsCurrent = _type == ETaxRegime.Cooperative
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.MEI,
                    IsCurrent = _type == ETaxRegime.MEI
                }, new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.ME_EPP,
                    IsCurrent = _type == ETaxRegime.ME_EPP
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.Real,
                    IsCurrent = _type == ETaxRegime.Real
                }, new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.RealProfit,
                    IsCurrent = _type == ETaxRegime.RealProfit
                }, new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.Normal,
                    IsCurrent = _type == ETaxRegime.Normal
                }, new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.SimpleNationalOverSublimit,
                    IsCurrent = _type == ETaxRegime.SimpleNationalOverSublimit
                }, new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.LTDA,
                    IsCurrent = _type == ETaxRegime.LTDA
                },
                new TaxRegimeView
                {
                    TaxRegime = ETaxRegime.SimpleNational,
                    IsCurrent = _type == ETaxRegime.SimpleNational
                }
            };

            // Replaces the whole source, so calling Load again rebuilds every row.
            LW.ItemsSource = source;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // If the item is not a TaxRegimeView, the cast yields null and the callback receives
            // null.
            var doc = e.Item as TaxRegimeView;
            (sender as ListView).SelectedItem = null;
            // Invoked before PopAsync, so the subscriber runs while the popup is still open.
            CallbackEventHandlerSelectedTaxRegime?.Invoke(this, doc);
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // Awaited so the animation finishes before the popup closes.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
