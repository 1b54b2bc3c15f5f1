/*
 * Drives a popup for creating or editing a salesman. The constructor binds the given Salesman to
 * the view and shows or hides sections according to company-wide feature flags in Session. Tap
 * handlers toggle checkboxes, two of them also clearing dependent flags, and CheckedChanged
 * handlers keep linked sections visible only while their checkbox is on. Saving derives some
 * entity fields from checkbox state, validates the entity, and posts it through
 * ServiceApplicationUserApi; on success it flags the dashboard for update, raises CallBackSalesman
 * and closes the popup. A separate API call sends a new password for an existing user, and a child
 * popup returns the chosen profile through an event.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using FluentValidation.Results;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSalesman : _belleno.Common.ViewBasePopUp
	{
		/// <summary>
		/// Same instance as the BindingContext, so handler changes act on the object the view shows
		/// and on the one posted on save.
		/// </summary>
		protected Salesman _entity;
		/// <summary>
		/// Shared by the save and send-password handlers.
		/// </summary>
		private ServiceApplicationUserApi _serviceApi = new ServiceApplicationUserApi(null);

		/// <summary>
		/// Raised with this and null arguments only after a save succeeds, just before the popup
		/// closes.
		/// </summary>
		public EventHandler CallBackSalesman;
		public PopUpSalesman(Salesman obj)
		{
			InitializeComponent();
			_entity = obj;
			BindingContext = _entity;
			// These sections follow the company's settings, not the salesman's own flags.
			StackLayoutBankSlip.IsVisible = Session.Company.EnableBankSlip;
			StackLayoutFiscalInvoice.IsVisible = Session.Company.EnableFiscalInvoice;
			StackLayoutNFSe.IsVisible = Session.Company.EnableNFSe;
			// Starts hidden and is shown only by the sequence checkbox handlers.
			StackLayoutSequenceFiscalInvoice.IsVisible = false;
			// An existing sequence value, e.g. 5, starts the box checked; a null leaves it
			// unchecked.
			CheckBoxSequenceFiscalInvoice.IsChecked = obj.FiscalInvoiceSequence.HasValue;
			// Keeps a 40-unit margin, e.g. a 400-unit screen gives a 360-unit popup.
			StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;
			// Password reset needs an existing ApplicationUserId, so it is offered only when
			// editing.
			FrameNewPassord.IsVisible = !_entity.New;
        }

        async void TapGestureRecognizerSave_Tapped(System.Object sender, System.EventArgs e)
        {
			await _animation.AnimateAsync(sender);
			// The loading image doubles as a busy flag, so a second tap during a save returns at
			// once.
			if (ImageLoadingCreate.IsVisible)
				return;

			ImageLoadingCreate.IsVisible = true;
			LabelSave.IsVisible = false;

            // An unchecked box overrides the entity: sequence and serie become null and the
            // receivable flags false; a checked box keeps the entity's current value.
            _entity.FiscalInvoiceSequence = CheckBoxSequenceFiscalInvoice.IsChecked ? _entity.FiscalInvoiceSequence : null;
			_entity.FiscalInvoiceSerie = CheckBoxSequenceFiscalInvoice.IsChecked ? _entity.FiscalInvoiceSerie : null;
			_entity.AllowReceiveAccountsReceivable = CheckBoxAllowAllowAccountsReceivable.IsChecked ? _entity.AllowReceiveAccountsReceivable : false;
			_entity.AllowEditAccountReleaseReceivable = CheckBoxAllowEditAccountReleaseReceivable.IsChecked ? _entity.AllowEditAccountReleaseReceivable : false;
			// NickName is overwritten from FirstName on every save, before validation.
			_entity.NickName = _entity.FirstName;

			SalesmanFluentValidation valid = new SalesmanFluentValidation();
			ValidationResult resultValid = valid.Validate(_entity);
			if (resultValid.IsValid)
			{
				// Reached only for a valid entity; API errors are shown and the popup stays open
				// for correction.
				var resultErpEcommerce = await _serviceApi.PostPutApplicatioUser(_entity);
				if (resultErpEcommerce.Errors.Any())
					await _messages.Show(resultErpEcommerce.Errors.Select(ew => ew).ToList(), true, ETypeAlert.Error,
							                        1, false, false);
				else {
					// The flag is set before the callback so the caller sees it when handling the
					// event.
					Session.Dashboard.UpdateDashboard = true;
					CallBackSalesman?.Invoke(this,null);
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
				}
			}
            else
				await _messages.Show(resultValid.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error,
								                        1, false, false);

            // Runs on every path, so the button is restored after errors and after a successful
            // close.
            LabelSave.IsVisible = true;
			ImageLoadingCreate.IsVisible = false;
		}

		void TapGestureRecognizerActive_Tapped(System.Object sender, System.EventArgs e)
		{
            CheckBoxIsActive.IsChecked = !CheckBoxIsActive.IsChecked;
		}

        void TapGestureRecognizerAllowAlterSaleAfterSended_Tapped(System.Object sender, System.EventArgs e)
        {
            CheckBoxAllowAlterSaleAfterSended.IsChecked = !CheckBoxAllowAlterSaleAfterSended.IsChecked;
        }

		void TapGestureRecognizerAllowGenereateBankSlip_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowGenereateBankSlip.IsChecked = !CheckBoxAllowGenereateBankSlip.IsChecked;
		}

		void TapGestureRecognizerAllowSendFiscalInvoice_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowSendFiscalInvoice.IsChecked = !CheckBoxAllowSendFiscalInvoice.IsChecked;
			// Turning fiscal invoices off also drops the sequence and clears its values, so a
			// later save sends no stale numbers.
			if(!CheckBoxAllowSendFiscalInvoice.IsChecked) {
				CheckBoxSequenceFiscalInvoice.IsChecked  = false;
				_entity.FiscalInvoiceSequence = null;
				_entity.FiscalInvoiceSerie = null;
            }
		}

		void CheckBoxSequenceFiscalInvoice_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			StackLayoutSequenceFiscalInvoice.IsVisible = e.Value;
		}

		void TapGestureRecognizerSequenceFiscalInvoice_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxSequenceFiscalInvoice.IsChecked = !CheckBoxSequenceFiscalInvoice.IsChecked;
			// Sets visibility directly as well, matching what the CheckedChanged handler does.
			StackLayoutSequenceFiscalInvoice.IsVisible = CheckBoxSequenceFiscalInvoice.IsChecked;
		}
		async void TapGestureRecognizerSendNewPassword_Tapped(System.Object sender, System.EventArgs e)
		{
			await _animation.AnimateAsync(sender);
			// Same busy guard as save, using this button's loading image.
			if (ImageLoadingToken.IsVisible)
				return;

			ImageLoadingToken.IsVisible = true;
			LabelUpdateToken.IsVisible = false;


			// Uses the stored user id; the error list decides between the error and success
			// messages.
			var resultErpEcommerce = await _serviceApi.SendNewPassword(_entity.ApplicationUserId);
			if (resultErpEcommerce.Errors.Any())
				await _messages.Show(resultErpEcommerce.Errors.Select(ew => ew).ToList(), true, ETypeAlert.Error,
										1, false, false);
			else
				await _messages.Show($@"Nova senha enviado com sucesso para {_entity.Email}", true, ETypeAlert.Success,
										1, false, false);
			
			LabelUpdateToken.IsVisible = true;
			ImageLoadingToken.IsVisible = false;
		}

		void CheckBoxAllowSendFiscalInvoice_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			StackLayoutCheckBoxSequenceFiscalInvoice.IsVisible = e.Value;
		}

		async void TapGestureRecognizerProfile_Tapped(System.Object sender, System.EventArgs e)
		{
			PopUpSelectProfile popup = new PopUpSelectProfile(_entity.Profile);
			// Subscribed before the push so the selection made in the child popup comes back here.
			popup.CallbackEventHandlerSelectedProfile += CallbackEventHandlerSelectedProfile;
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
		}

		void CallbackEventHandlerSelectedProfile(object sender, Model.Global.ProfileView e)
		{
			// A null selection leaves the current profile and label unchanged.
			if (e == null)
				return;

			_entity.Profile = e.Profile;
			LabelSeletecProfile.Text = e.ProfileDescription;

			// The label colour follows the dashboard theme so it stays readable in dark and light
			// modes.
			LabelSeletecProfile.TextColor = Session.ThemeDashboard.IsDark ?
				Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
		}

		void TapGestureRecognizerAllowReceiveAccountsReceivable_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowAllowReceiveAccountsReceivable.IsChecked = !CheckBoxAllowAllowReceiveAccountsReceivable.IsChecked;
		}

        void TapGestureRecognizerAllowManualPaidBankSlip_Tapped(System.Object sender, System.EventArgs e)
        {
			CheckBoxAllowManualPaidBankSlip.IsChecked = !CheckBoxAllowManualPaidBankSlip.IsChecked;
        }

		void TapGestureRecognizerAllowCancelBankSlip_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowCancelBankSlip.IsChecked = !CheckBoxAllowCancelBankSlip.IsChecked;
		}

		void TapGestureRecognizerAllowDeleteSale_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowDeleteSale.IsChecked = !CheckBoxAllowDeleteSale.IsChecked;
		}

		void TapGestureRecognizerAllowScheduled_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowScheduled.IsChecked = !CheckBoxAllowScheduled.IsChecked;
		}

		void TapGestureRecognizerAllowAccountsReceivable_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowAllowAccountsReceivable.IsChecked = !CheckBoxAllowAllowAccountsReceivable.IsChecked;
			// Unchecking hides the dependent section and unchecks both dependent boxes; only the
			// receive flag is reset on the entity here, the edit flag is reset on save.
			if(!CheckBoxAllowAllowAccountsReceivable.IsChecked)
            {
				StackLayoutAllowReceiveAccountsReceivable.IsVisible = false;
				CheckBoxAllowAllowReceiveAccountsReceivable.IsChecked = false;
				CheckBoxAllowEditAccountReleaseReceivable.IsChecked = false;
				_entity.AllowReceiveAccountsReceivable = false;
            }
		}

		void CheckBoxAllowAllowAccountsReceivable_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			// Reads IsChecked rather than e.Value; both give the new state.
			StackLayoutAllowReceiveAccountsReceivable.IsVisible = CheckBoxAllowAllowAccountsReceivable.IsChecked;
		}

		void TapGestureRecognizerAllowEditAccountReleaseReceivable_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowEditAccountReleaseReceivable.IsChecked = !CheckBoxAllowEditAccountReleaseReceivable.IsChecked;
		}

		void TapGestureRecognizerAllowDiscountSale_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowDiscountSale.IsChecked = !CheckBoxAllowDiscountSale.IsChecked;
		}

		void TapGestureRecognizerAllowSendNFSe_Tapped(System.Object sender, System.EventArgs e)
		{
			CheckBoxAllowSendNFSe.IsChecked = !CheckBoxAllowSendNFSe.IsChecked;
		}
	}
}
