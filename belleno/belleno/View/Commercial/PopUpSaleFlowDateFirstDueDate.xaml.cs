/*
 * Popup for choosing the first due date of the shared session sale. It opens on the sale's
 * delivery date. Confirm stores the picked date and cancel clears the stored date; both animate
 * the tapped element first, then close the popup.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSaleFlowDateFirstDueDate : _belleno.Common.ViewBasePopUp
	{

		public PopUpSaleFlowDateFirstDueDate()
		{
			InitializeComponent();

			// Only the date part is used, so any time of day is dropped.
			DatePickerDateFirstDueDate.Date = _belleno.Common.Session.SaleCurrent.DateDelivery.Date;

			StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 55;
		}

		protected async void TapGestureRecognizerCancel_Tapped(object sender,EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			// Null rather than unchanged, so any earlier choice is discarded.
			_belleno.Common.Session.SaleCurrent.DateFirstDueDate = null;

			await PopupNavigation.Instance.PopAsync();
		}

		protected async void TapGestureRecognizerConfirm_Tapped(object sender, EventArgs e)
		{
			await _animation.AnimateAsync(sender);

			_belleno.Common.Session.SaleCurrent.DateFirstDueDate = DatePickerDateFirstDueDate.Date;

			await PopupNavigation.Instance.PopAsync();
		}
	}
}
