/*
 * Drives a payment popup for a signature plan, where the company can settle by loose bank-slip
 * charging, by a generated bank slip, or by credit card, optionally after applying a discount
 * coupon. The constructor fills the shared PlansSignatureView from the session and chooses which
 * sections show. Tap handlers then change that same entity and swap section visibility. The
 * confirm tap picks its path from the entity's LooseBankSlip flag and from whether the bank-slip
 * confirmation section is showing. The two payment spinners double as busy flags that block
 * overlapping requests.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Administration.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace _belleno.View.Administration
{

    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopUpPlansSignaturePayment : _belleno.Common.ViewBasePopUp
    {
        #region Services

        /// <summary>
        /// One API client per popup, used for both the plan payment post and coupon validation.
        /// </summary>
        readonly ServicePlansSignatureApi _servicePlansSignatureApi = new ServicePlansSignatureApi();

        #endregion

        /// <summary>
        /// Shared state for every handler. After a successful bank-slip payment it is replaced by
        /// the server's returned object, so later taps read the server's values, such as the
        /// digitable line.
        /// </summary>
        private PlansSignatureView _entity;
        readonly RepositoryCompany _repository = new RepositoryCompany();

        /// <summary>
        /// Any credit card data already on the incoming object is discarded for a fresh
        /// CreditCardView. Document, email and cell phone are always copied from the session
        /// company, so validation and the post use the session's values rather than the caller's.
        /// The caller's object is bound directly, so it is changed as well.
        /// </summary>
        public PopUpPlansSignaturePayment(PlansSignatureView obj)
        {
            InitializeComponent();
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;
            obj.CreditCard = new CreditCardView();
            obj.Document = Session.Company.DocumentFormatted;
            obj.Email = Session.Company.Email;
            obj.CellPhone = Session.Company.CellPhone;
            _entity = obj;
            BindingContext = _entity;

            // In loose mode the card, bank-slip and coupon sections all stay hidden and only the
            // confirm action is left. Otherwise each payment option shows only when the plan
            // allows it.
            StackLayoutCreditCard.IsVisible = !_entity.LooseBankSlip && _entity.AllowPaymentByCreditCard;

            FrameByBankSlip.IsVisible = !_entity.LooseBankSlip && _entity.AllowPaymentByBankSlip;

            StackLayoutCouponDiscount.IsVisible = !_entity.LooseBankSlip;
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the popup can't be dismissed
        /// that way and is closed only through the cancel or go-to-main taps.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Runs one of three payment paths. Loose mode posts right away. The visible bank-slip
        /// confirmation section means the bank-slip tap came first. Anything else is treated as a
        /// credit card payment.
        /// </summary>
        async void TapGestureRecognizerConfirm_Tapped(object sender, System.EventArgs e)
        {

            //verifica se há algum request pendente
            await _animation.AnimateAsync(sender);

            // A visible spinner means a request is still running, so a second tap is ignored
            // rather than posting twice.
            if (ImageLoadingPayByCreditCardOrLoose.IsVisible || ImageLoadingPayByBankSlip.IsVisible)
                return;

            ImageLoadingPayByCreditCardOrLoose.IsVisible = true;
            LabelPayByCreditCardOrLoose.IsVisible = false;
            ImageBarcodeSmall.IsVisible = false;

            // The brand is read from the label at confirm time, so a brand detected after the card
            // number was typed still reaches the validator and the post.
            _entity.CreditCard.Brand = LabelBrand.Text;

            if (_entity.LooseBankSlip)
            {
                // The loose path posts without any client-side validation.
                _entity.CompanyTypePayment = ECompanyTypePayment.Loose;

                var result = await _servicePlansSignatureApi.Post(_entity);

                if (result.Errors.Any())
                {
                    await _messages.Show(string.Join(",", result.Errors.ToArray()), true, ETypeAlert.Error, 1, false, false);
                }
                else
                {
                    StackLayoutCreditCard.IsVisible = false;

                    StackLayoutBankSlip.IsVisible = false;

                    StackLayoutMain.IsVisible = false;

                    FrameByBankSlip.IsVisible = false;

                    StackLayoutLooseOrCreditCard.IsVisible = true;

                    LabelAuthorizationCode.Text = "A cobrança avulsa dos boletos será debitado dos boletos liquidados. Não enviaremos cobranças mensais";

                    StackLayoutCouponDiscount.IsVisible = false;

                    FramAccess360.IsVisible = true;

                    // Every successful path clears the guest flag in memory and wipes stored guest
                    // data, so on the next navigation the company is treated as a regular account.
                    Session.Company.Guest = false;

                    _repository.CleanDataGuest();

                    Vibrate.VibrateDevice();
                }
            }
            else
            {

                //Pagar por Boleto
                if (StackLayoutConfirmDocument.IsVisible)
                {
                    // The due date and payment type were set earlier by
                    // TapGestureRecognizerPayByBankSlip_Tapped and are checked here before
                    // posting.
                    var resultValidation = new PaymentByBankSlipValidation().Validate(_entity);

                    if (!resultValidation.IsValid)
                    {
                        await _messages.Show(resultValidation.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);
                    }
                    else
                    {
                        var result = await _servicePlansSignatureApi.Post(_entity);
                        if (result.Errors.Any())
                        {
                            await _messages.Show(string.Join(",", result.Errors.ToArray()), true, ETypeAlert.Error, 1, false, false);

                            ImageLoadingPayByBankSlip.IsVisible = false;

                        }
                        else
                        {

                            StackLayoutCreditCard.IsVisible = false;

                            StackLayoutBankSlip.IsVisible = true;

                            StackLayoutMain.IsVisible = false;

                            FrameByBankSlip.IsVisible = false;

                            LabelDigitableLine.Text = result.DigitableLine;

                            LabelDueDateBankslipNewExpirationDetail.Text = result.DueDateBankslipNewExpirationDetail;

                            FrameByBankSlipCopyBarcode.IsVisible = true;

                            StackLayoutCouponDiscount.IsVisible = false;

                            FramAccess360.IsVisible = true;

                            // From here on the copy-barcode tap reads the digitable line from the
                            // server's response.
                            _entity = result;

                            //Desabilita o stak para de validar novamente.
                            StackLayoutConfirmDocument.IsVisible = false;

                            Session.Company.Guest = false;

                            _repository.CleanDataGuest();

                            Vibrate.VibrateDevice();

                        }
                    }
                }
                else
                {
                    //Valida se o cartão de crédito foi preenchido corretamente
                    _entity.CompanyTypePayment = ECompanyTypePayment.CreditCard;

                    var resultValidation = new CreditCardPlansSignaruteValidation().Validate(_entity);

                    if (!resultValidation.IsValid)
                    {
                        await _messages.Show(resultValidation.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);

                        LabelPayByCreditCardOrLoose.IsVisible = true;

                        ImageBarcodeSmall.IsVisible = true;

                        ImageLoadingPayByCreditCardOrLoose.IsVisible = false;
                    }
                    else
                    {

                        var result = await _servicePlansSignatureApi.Post(_entity);

                        if (result.Errors.Any())
                        {
                            await _messages.Show(string.Join(",", result.Errors.ToArray()), true, ETypeAlert.Error, 1, false, false);

                            LabelPayByCreditCardOrLoose.IsVisible = true;

                            ImageBarcodeSmall.IsVisible = true;

                            ImageLoadingPayByCreditCardOrLoose.IsVisible = false;
                        }
                        else
                        {
                            StackLayoutCreditCard.IsVisible = false;

                            StackLayoutBankSlip.IsVisible = false;

                            StackLayoutMain.IsVisible = false;

                            FrameByBankSlip.IsVisible = false;

                            StackLayoutLooseOrCreditCard.IsVisible = true;

                            LabelAuthorizationCode.Text = $"Código de autorização {result.AuthorizationCode}";

                            StackLayoutCouponDiscount.IsVisible = false;

                            FramAccess360.IsVisible = true;

                            Session.Company.Guest = false;

                            _repository.CleanDataGuest();

                            Vibrate.VibrateDevice();
                        }
                    }
                }
            }

            // Runs after every path, success or failure, so the confirm button leaves its loading
            // state and can be tapped again.
            LabelPayByCreditCardOrLoose.IsVisible = true;

            ImageBarcodeSmall.IsVisible = true;

            ImageLoadingPayByCreditCardOrLoose.IsVisible = false;
        }

        async void TapGestureRecognizerPayByBankSlip_Tapped(object sender, EventArgs e)
        {
            //verifica se há algum request pendente
            await _animation.AnimateAsync(sender);

            if (ImageLoadingPayByCreditCardOrLoose.IsVisible || ImageLoadingPayByBankSlip.IsVisible)
                return;

            // Only sets up a confirmation and sends nothing. For example, a tap at 10:00 on the
            // 1st gives a due date of 10:00 on the 5th. The payment is created on the next confirm
            // tap.
            _entity.DueDateBankslip = DateTime.Now.AddDays(4);

            _entity.CompanyTypePayment = ECompanyTypePayment.BankSlip;

            // ValuePlanDetail already reflects any coupon validated before this tap, because a
            // valid coupon overwrites it.
            LabelConfirmBankSlip.Text = $"Confirma a geração do boleto no valor de {_entity.ValuePlanDetail} com vencimento para {_entity.DueDateBankslip.FormatDatePtBR(false, false)}";

            // Showing this section switches the confirm handler to the bank-slip branch.
            StackLayoutConfirmDocument.IsVisible = true;

            FrameByBankSlip.IsVisible = false;

            StackLayoutCreditCard.IsVisible = false;
        }

        async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e)
        {
            //verifica se há algum request pendente
            await _animation.AnimateAsync(sender);

            if (ImageLoadingPayByCreditCardOrLoose.IsVisible || ImageLoadingPayByBankSlip.IsVisible)
                return;

            // Closes only this popup, so the page beneath it stays as it was.
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The month picker opens as a separate popup and returns its choice through the event
        /// subscribed before it is pushed.
        /// </summary>
        async void TapGestureRecognizerSelectMonth_Tapped(object sender, System.EventArgs e)
        {
            var popUp = new PopUpSelectMonth();

            popUp.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {
            // Once a month is chosen the label switches to the default color, and the month number
            // goes onto the card that the credit card validator checks.
            LabelSelectMonth.Text = e.Name;
            LabelSelectMonth.TextColor = ColorsApp.LabelDefault;
            _entity.CreditCard.CreditCardMonthExpiration = e.Number;
        }

        async void TapGestureRecognizerSelectYear_Tapped(object sender, System.EventArgs e)
        {
            // The year picker is built with the arguments 10 and true and reports back through
            // CallbackEventHandlerSelectedYear.
            var popUp = new PopUpSelectYear(10, true);

            popUp.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        void CallbackEventHandlerSelectedYear(object sender, Year e)
        {
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = ColorsApp.LabelDefault;
            // The numeric year, not the label text, is what the card validation and post use.
            _entity.CreditCard.CreditCardYearExpiration = e.Value;
        }

        async void TapGestureRecognizerGo360_Tapped(object sender, System.EventArgs e)
        {
            //verifica se há algum request pendente
            await _animation.AnimateAsync(sender);

            // Every popup is closed before the root page is replaced, so none stays above the new
            // main page.
            await PopupNavigation.Instance.PopAllAsync();

            // The target page depends on the session company's LooseBankSlip flag, not on the
            // entity bound to this popup.
            if (Session.Company.LooseBankSlip)
                Xamarin.Forms.Application.Current.MainPage = new MainPageLooseBankSlip(true);
            else
                Xamarin.Forms.Application.Current.MainPage = new MainPage(EDirectTo.Main, true);
        }

        async void TapGestureRecognizerCopyBarcode_Tapped(object sender, System.EventArgs e)
        {
            //Copiar código de barras   
            await Clipboard.SetTextAsync(_entity.DigitableLine);
            await _messages.Show("Código de barras copiado", true, ETypeAlert.Success, 1, false, false);
        }

        async void TapGestureRecognizerValidCoupon_Tapped(object sender, EventArgs e)
        {
            //verifica se há algum request pendente
            await _animation.AnimateAsync(sender);

            // Returns if a coupon check is already running or no code was typed. A code of only
            // spaces still gets through and is trimmed before sending.
            if (ImageLoadingValidCoupon.IsVisible || string.IsNullOrEmpty(EntryCouponCode.Text))
                return;

            ImageLoadingValidCoupon.IsVisible = true;
            LabelValidCoupon.IsVisible = false;

            // The loading image stays visible through this pause and the request that follows.
            await Task.Delay(500);

            var result = await _servicePlansSignatureApi.ValidCounpon(EntryCouponCode.Text.Trim(), _entity.PlansSignatureId);

            if (result.Errors.Any())
            {
                // A rejected code clears any coupon accepted earlier, so no stale discount id is
                // sent with a later payment post.
                _entity.CouponDiscountId = null;

                await _messages.Show(string.Join(",", result.Errors.ToArray()), true, ETypeAlert.Error, 1, false, false);
            }
            else
            {
                await _messages.Show(result.Data.DiscountDetailPlan, true, ETypeAlert.Success, 1, false, false);

                _entity.CouponDiscountId = result.Data.CouponDiscountId;

                // The plan value is replaced by the discounted total. This formatted text is what
                // the bank-slip confirmation message shows.
                _entity.ValuePlanDetail = result.Data.NewValueWithCouponDiscount.FormatBRLNoSign();

                LabelDiscount.Text = result.Data.DiscountDetailPlan;

                LabelDiscount.IsVisible = true;
            }

            // The coupon button returns from its loading state whether validation passed or
            // failed.
            LabelValidCoupon.IsVisible = true;
            ImageLoadingValidCoupon.IsVisible = false;
        }
    }
}
