/*
 * Shows a popup list of four receivable types and reports the one the user taps. The constructor
 * stores the current type and calls Load, which builds the entries and marks the one matching that
 * type. Tapping a row closes the popup first and then raises
 * CallbackEventHandlerSelectedTypeReceivable with the tapped entry. Cancel closes the popup
 * without raising the callback.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeReceivable : ViewBasePopUp
    {
        /// <summary>
        /// Subscribers get the tapped entry, or null if the tapped item is not a
        /// TypeReceivableView.
        /// </summary>
        public EventHandler<TypeReceivableView> CallbackEventHandlerSelectedTypeReceivable;

        /// <summary>
        /// Compared against each entry so that at most one row gets IsCurrent set.
        /// </summary>
        private ETypeReceivable _typeReceivable;

        public PopUpSelectTypeReceivable(ETypeReceivable typeReceivable)
        {
            InitializeComponent();

            _typeReceivable = typeReceivable;

            Load();
        }

        /// <summary>
        /// The list is fixed at Paid, Pending, Delete and All, in that order. If _typeReceivable is
        /// none of these, no row is marked current. Only Paid has a different description label
        /// from the other three.
        /// </summary>
        public void Load()
        {
            var types = new List<TypeReceivableView>
            {
                new TypeReceivableView
                {
                    TypeReceivable = ETypeReceivable.Paid,
                    TypeReceivableDescription = ETypeReceivable.Paid.GetEnumDescription(),
                    IsCurrent = (_typeReceivable == ETypeReceivable.Paid),
                    TypeReceivableDescriptionLabel = "Filtrado pela data de recebimento"
                },
                new TypeReceivableView
                {
                    TypeReceivable = ETypeReceivable.Pending,
                    TypeReceivableDescription = ETypeReceivable.Pending.GetEnumDescription(),
                    IsCurrent = (_typeReceivable == ETypeReceivable.Pending),
                    TypeReceivableDescriptionLabel = "Filtrado pela data de agendamento"
                },
                new TypeReceivableView
                {
                    TypeReceivable = ETypeReceivable.Delete,
                    TypeReceivableDescription = ETypeReceivable.Delete.GetEnumDescription(),
                    IsCurrent = (_typeReceivable == ETypeReceivable.Delete),
                    TypeReceivableDescriptionLabel = "Filtrado pela data de agendamento"
                },
                 new TypeReceivableView
                {
                    TypeReceivable = ETypeReceivable.All,
                    TypeReceivableDescription = ETypeReceivable.All.GetEnumDescription(),
                    IsCurrent = (_typeReceivable == ETypeReceivable.All),
                    TypeReceivableDescriptionLabel = "Filtrado pela data de agendamento"
                }
            };

            LW.ItemsSource = types;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selectedTypeReceivable = e.Item as TypeReceivableView;

            var listView = sender as ListView;
            // Clearing the selection lets the same row be tapped again later.
            listView.SelectedItem = null;

            // The popup is closed before the callback runs, so subscribers act after it has left
            // the screen.
            await PopupNavigation.Instance.PopAsync();

            CallbackEventHandlerSelectedTypeReceivable?.Invoke(this, selectedTypeReceivable);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The tapped element animates before the popup closes, and no selection is reported.
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync();
        }

    }
}
