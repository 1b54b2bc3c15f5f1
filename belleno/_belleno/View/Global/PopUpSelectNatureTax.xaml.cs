/*
 * Shows a popup listing six fixed tax-nature options, with the entry equal to the constructor
 * argument marked as current. Tapping a row passes that entry to the caller's callback and then
 * closes the popup. Cancel plays an animation on the tapped element before closing.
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
	public partial class PopUpSelectNatureTax : ViewBasePopUp
    {
		public PopUpSelectNatureTax (ENatureTax type)
		{
			// This runs before Load because Load assigns LW.ItemsSource. _type is set before Load
			// so each IsCurrent comparison sees the passed value.
			InitializeComponent ();
			_type = type;
			Load();
		}

		public void Load()
        {
			// At most one entry is marked current; passing Fix marks only the second. A value
			// outside these six marks none.
			List<NatureTaxView> list = new List<NatureTaxView>
			{
				new NatureTaxView { NatureTax = ENatureTax.SimpleNational, IsCurrent = _type == ENatureTax.SimpleNational },
				new NatureTaxView { NatureTax = ENatureTax.Fix, IsCurrent = _type == ENatureTax.Fix },
				new NatureTaxView { NatureTax = ENatureTax.DepositInCourt, IsCurrent = _type == ENatureTax.DepositInCourt },
				new NatureTaxView { NatureTax = ENatureTax.LiabilitySuspendedByCourtDecision, IsCurrent = _type == ENatureTax.LiabilitySuspendedByCourtDecision },
				new NatureTaxView { NatureTax = ENatureTax.LiabilitySuspendedByAdministrativeProcedure, IsCurrent = _type == ENatureTax.LiabilitySuspendedByAdministrativeProcedure },
				new NatureTaxView { NatureTax = ENatureTax.PartialExemption, IsCurrent = _type == ENatureTax.PartialExemption },
			};
            LW.ItemsSource = list;
		}

		private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			// The cast yields null for any other item type. The selection is then cleared.
			NatureTaxView item = e.Item as NatureTaxView;
			(sender as ListView).SelectedItem = null;
			// The selection is reported before the popup closes, and only if a handler is
			// assigned.
			CallbackEventHandlerSelectedNatureTax?.Invoke(this, item);
			await PopupNavigation.Instance.PopAsync(true);
		}

		protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
		{
			// The animation is awaited, so it finishes before the popup is removed.
			await _animation.AnimateAsync(sender);
			await PopupNavigation.Instance.PopAsync(true);
		}

		/// <summary>
		/// The caller assigns this handler. It receives this popup as sender and the tapped entry.
		/// </summary>
		public EventHandler<NatureTaxView> CallbackEventHandlerSelectedNatureTax;
		private ENatureTax _type;
	}
}
