/*
 * Shows a popup listing two payment-condition options and flags the one matching the constructor's
 * type as current. Tapping an option passes it to the public callback and then closes the popup.
 * Cancel plays an animation on the tapped element and closes without calling the callback.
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
	public partial class PopUpSelectTypePaymentCondiction : ViewBasePopUp
	{
		/// <summary>
		/// Callers assign this before the popup is shown; if it is left null, a tap just closes the
		/// popup.
		/// </summary>
		public EventHandler<TypePaymentConditionView> CallbackEventHandlerSelectedTypePaymentCondition;
		private ETypePaymentCondition _type;
		public PopUpSelectTypePaymentCondiction(ETypePaymentCondition type)
		{
			InitializeComponent();
			_type = type;
			Load();
		}

		public void Load()
        {
			var typesPaymentconditions = new List<TypePaymentConditionView>()
			{
				new TypePaymentConditionView
				{
					// Only the entry equal to _type gets IsCurrent true, so passing IntervalDays
					// marks the second row.
					TypePaymentCondition = ETypePaymentCondition.Installments,
					IsCurrent = _type == ETypePaymentCondition.Installments
				},
				new TypePaymentConditionView
				{
					TypePaymentCondition = ETypePaymentCondition.IntervalDays,
					IsCurrent = _type == ETypePaymentCondition.IntervalDays
				}
			};
			this.LW.ItemsSource = typesPaymentconditions;
		}

		private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var selectedItem = e.Item as TypePaymentConditionView;
			(sender as ListView).SelectedItem = null;
			// The callback runs before the popup is popped.
			CallbackEventHandlerSelectedTypePaymentCondition?.Invoke(this, selectedItem);
			await PopupNavigation.Instance.PopAsync(true);
		}

		protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);
			await PopupNavigation.Instance.PopAsync(true);
		}
	}
}
