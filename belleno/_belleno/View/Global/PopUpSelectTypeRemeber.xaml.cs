/*
 * Shows the four reminder kinds as a list and marks the one passed to the constructor as current.
 * Tapping a row sends that option to CallbackEventHandlerSelectedTypeRemember, then closes the
 * popup. Cancelling closes it without calling back.
 */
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
	public partial class PopUpSelectTypeRemeber : _belleno.Common.ViewBasePopUp
	{
		private ETypeRemember _type;

		public EventHandler<TypeRememberView> CallbackEventHandlerSelectedTypeRemember;

		public PopUpSelectTypeRemeber(ETypeRemember type)
		{
			InitializeComponent();
			// This must be stored before Load runs, because Load compares each option against it
			// to set IsCurrent.
			this._type = type;
			Load();
		}

		public void Load()
		{
			// The entries appear in this order, and only the one equal to _type gets IsCurrent
			// set.
			List<TypeRememberView> _List = new List<TypeRememberView>()
			{
				new TypeRememberView() {
					TypeRemember = ETypeRemember.Minutes,
					IsCurrent = this._type == ETypeRemember.Minutes
				},
				new TypeRememberView() {
					TypeRemember = ETypeRemember.Hours,
					IsCurrent = this._type == ETypeRemember.Hours
				},
				new TypeRememberView() {
					TypeRemember = ETypeRemember.Days,
					IsCurrent = this._type == ETypeRemember.Days
				},
				new TypeRememberView() {
					TypeRemember = ETypeRemember.NoRemember,
					IsCurrent = this._type == ETypeRemember.NoRemember
				}
			};
			LW.ItemsSource = _List;
		}

		async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			TypeRememberView item = e.Item as TypeRememberView;
			(sender as ListView).SelectedItem = null;
			// The selection is cleared first so the row doesn't stay highlighted, and subscribers
			// run before the popup is popped.
			CallbackEventHandlerSelectedTypeRemember?.Invoke(this, item);
			await PopupNavigation.Instance.PopAsync();
		}

		protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
		{
			// Cancel waits for the tap animation to finish before closing.
			await _animation.AnimateAsync(sender);
			await PopupNavigation.Instance.PopAsync();
		}
	}
}
