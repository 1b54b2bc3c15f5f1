/*
 * Shows the company's current plan in a popup and lets the user cancel it, switch payment between
 * bank slip and credit card, or update the card details. The constructor binds the given company
 * and picks which option frames appear from its payment type. Each tap handler opens a
 * PopUpConfirm and subscribes one of the callbacks. The callbacks show a loading image, call
 * ServicePlansSignatureApi, and then either restore the button on errors or replace MainPage on
 * success. The month and year pickers write the card expiration into
 * _entity.PlansSignatureView.CreditCard, which the card validation and the change request later
 * read.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

using _belleno.Common;
using _belleno.Model.Global.Resume;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.View.Global;
using _belleno.View.Authentication;
using _belleno.Service;

namespace _belleno.View.Administration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailMyPlan : ViewBasePopUp
    {
		/// <summary>
		/// Serves as the binding context and as the state the handlers change;
		/// PlansSignatureView.CompanyTypePayment is set before confirmation and read by
		/// CallbackEventHandlerConfirmChange.
		/// </summary>
		protected Model.Administration.Company _entity;

        ServicePlansSignatureApi _servicePlansSignatureApi = new ServicePlansSignatureApi();

        public PopUpDetailMyPlan(Model.Administration.Company obj)
        {
            InitializeComponent();

			_entity = obj;
			BindingContext = _entity;

			StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 50;
			// Each frame offers the method the company does not use now: a credit-card company
			// sees the bank-slip and card-update options, and a bank-slip company sees the
			// credit-card option.
			FrameByBankSlip.IsVisible = _entity.CompanyTypePayment == ECompanyTypePayment.CreditCard;
			FrameByCreditCard.IsVisible = _entity.CompanyTypePayment == ECompanyTypePayment.BankSlip;
			FrameByUpdateCreditCard.IsVisible = _entity.CompanyTypePayment == ECompanyTypePayment.CreditCard;
		}

		async void TapGestureRecognizerCancelPlan_Tapped(object sender, EventArgs e)
		{
            await _animation.AnimateAsync(sender);

            // A visible loading image means a cancel request is still running, so repeated taps
            // are ignored.
            if (ImageLoadingCancelPlan.IsVisible)
            {
                return;
            }

            // A new popup is created on every tap, so the handler is never subscribed twice to the
            // same instance.
            PopUpConfirm popUp = new PopUpConfirm($"Confirma o cancelamento do plano {_entity.PlanName}? ", true, "Caso exista algum valor em aberto será enviado um boleto com o valor pendente");
            popUp.CallbackEventHandlerConfirm += CallbackEventHandlerConfirm;
            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

		async void CallbackEventHandlerConfirm(object sender, bool e)
		{
			if (e)
			{
                ImageLoadingCancelPlan.IsVisible = true;
                LabelCancelPlan.IsVisible = false;

                await System.Threading.Tasks.Task.Delay(500);

                var resultApi = await _servicePlansSignatureApi.SolicitedCancelPlan();

                if (resultApi.Errors.Any())
                {
                    await _messages.Show(string.Join(",", resultApi.Errors.ToArray()), true, ETypeAlert.Error);
                    LabelCancelPlan.IsVisible = true;
                    ImageLoadingCancelPlan.IsVisible = false;
                }
                else
                {
                    // On success the app shows StatusSignature and then sets AccessBlocked as the
                    // root page, leaving the plan screens.
                    await PopupNavigation.Instance.PopAsync(true);
                    await _messages.Show(resultApi.Data.StatusSignature, true, ETypeAlert.Success, 1, true);
                    Application.Current.MainPage = new AccessBlocked();
                }
            }
		}

        async void TapGestureRecognizerChangeToCreditCard_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Opens the card entry form and hides every option frame, including cancel, until the
            // form is closed.
            StackLayoutCreditCard.IsVisible = true;
            FrameByBankSlip.IsVisible = false;
            FrameByUpdateCreditCard.IsVisible= false;
            FrameByCancelPlan.IsVisible= false;
            FrameByCreditCard.IsVisible = false;
        }

        async void TapGestureRecognizerChangeToBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // While the card form is open, this tap works as a back action: it restores
            // FrameByCreditCard and closes the form without asking for any change.
            if (StackLayoutCreditCard.IsVisible)
            {
                FrameByCreditCard.IsVisible = true;
                StackLayoutCreditCard.IsVisible = false;
                return;
            }

			// The type is written before the user confirms and is not reset if the user declines.
			_entity.PlansSignatureView.CompanyTypePayment = ECompanyTypePayment.BankSlip;

            PopUpConfirm popUp = new PopUpConfirm("Confirma mudar o plano para boleto? ", false, "");
            popUp.CallbackEventHandlerConfirm += CallbackEventHandlerConfirmChange;
            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

        async void TapGestureRecognizerConfirmCreditCardChange_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var message = "Confirma mudar o plano para cartão de crédito?";

            // If the view already says CreditCard, the same request updates the card data.
            // Otherwise the type is switched first, so the callback takes the card branch.
            if (_entity.PlansSignatureView.CompanyTypePayment == ECompanyTypePayment.CreditCard)
            {
                message = "Confirma a alteração dos dados do cartão?";
            }
            else
            {
                _entity.PlansSignatureView.CompanyTypePayment = ECompanyTypePayment.CreditCard;
            }

            PopUpConfirm popUp = new PopUpConfirm(message, false, "");
            popUp.CallbackEventHandlerConfirm += CallbackEventHandlerConfirmChange;
            await PopupNavigation.Instance.PushAsync(popUp, true);
        }

		async void CallbackEventHandlerConfirmChange(object sender, bool e)
        {
            if (e)
            {
				if (_entity.PlansSignatureView.CompanyTypePayment == ECompanyTypePayment.BankSlip)
				{
					if (ImageLoadingPayByBankSLip.IsVisible) { return; }
					ImageLoadingPayByBankSLip.IsVisible = true;
					LabelPayByBankSLip.IsVisible = false;
				}
				else
				{
					// The brand is copied from the label before validation so that the validator
					// sees it.
					_entity.PlansSignatureView.CreditCard.Brand = LabelBrand.Text;

					CreditCardPlansSignaruteValidation creditCardPlansSignaruteValidation = new CreditCardPlansSignaruteValidation();
					var resultValidation = creditCardPlansSignaruteValidation.Validate(_entity.PlansSignatureView);

					if (!resultValidation.IsValid)
					{
						// When validation fails, the top popup is closed and the errors are
						// listed; the loading state is left untouched.
						await PopupNavigation.Instance.PopAsync(true);

						await _messages.Show(resultValidation.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
						return;
					}

                    // Guards against a second request while one is pending.
                    if (ImageLoadingPayByCreditCardOrLoose.IsVisible) { return; }
					ImageLoadingPayByCreditCardOrLoose.IsVisible = true;
					LabelPayByCreditCardOrLoose.IsVisible = false;
				}

				await System.Threading.Tasks.Task.Delay(500);

				var resultApi = await _servicePlansSignatureApi.ChangePlanTypePayment(_entity.PlansSignatureView);

				if (resultApi.Errors.Any())
				{
					await _messages.Show(string.Join(",", resultApi.Errors.ToArray()), true, ETypeAlert.Error);

                    // The button that gets restored depends on the same type field that chose the
                    // branch above.
                    if(_entity.PlansSignatureView.CompanyTypePayment == ECompanyTypePayment.BankSlip)
					{
						LabelPayByBankSLip.IsVisible = true;
						ImageLoadingPayByBankSLip.IsVisible = false;
					} 
					else
					{
						LabelPayByCreditCardOrLoose.IsVisible = true;
						ImageLoadingPayByCreditCardOrLoose.IsVisible = false;
					}

				}
				else
				{
					// PopAllAsync closes every popup, this page included, before the root page is
					// replaced.
					await PopupNavigation.Instance.PopAllAsync(true);
					await _messages.Show(resultApi.StatusSignature, true, ETypeAlert.Success);
					Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
				}
            }
        }

        async void TapGestureRecognizerSelectMonth_Tapped(object sender, EventArgs e)
        {
			PopUpSelectMonth popUp = new PopUpSelectMonth();
			popUp.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;

			await PopupNavigation.Instance.PushAsync(popUp, true);
		}

		private void CallbackEventHandlerSelectedMonth(object sender, Model.Global.MonthModel e)
		{
            // The month name is shown, and its number is stored as the card's expiration month.
            LabelSelectMonth.Text = e.Name;
            LabelSelectMonth.TextColor = ColorsApp.LabelDefault;
            _entity.PlansSignatureView.CreditCard.CreditCardMonthExpiration = e.Number;
        }

		async void TapGestureRecognizerSelectYear_Tapped(object sender, EventArgs e)
        {
			PopUpSelectYear popUp = new PopUpSelectYear(10, true);
			popUp.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;

			await PopupNavigation.Instance.PushAsync(popUp, true);
		}

		private void CallbackEventHandlerSelectedYear(object sender, Model.Global.Year e)
		{
            // The year is both displayed and stored as the card's expiration year.
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = ColorsApp.LabelDefault;
            _entity.PlansSignatureView.CreditCard.CreditCardYearExpiration = e.Value;
        }
    }
}
