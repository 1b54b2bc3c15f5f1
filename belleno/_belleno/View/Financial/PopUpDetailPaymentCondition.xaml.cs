/*
 * Shows a popup that edits one PaymentCondition bound to the view. The user picks the condition
 * type and, for installment conditions, the installment count through child popups whose callbacks
 * write back into the same entity. On save, the IntervalDays text is normalized and checked, then
 * run through the validator. When mobile data is on, the entity is posted to the API and the
 * returned entity replaces the local one. It is then stored in the local repository, the popup
 * closes and CallbackEventHandlerPaymentCondiction is raised. IntervalDays carries either a day
 * list or an installment count, depending on TypePaymentCondition.
 */
using System;
using System.Linq;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailPaymentCondition : ViewBasePopUp
    {

        #region .: Propriedades :.

        /// <summary>
        /// Shared by all handlers: the selection callbacks change it, and the save handler may
        /// replace it with the API response.
        /// </summary>
        protected PaymentCondition _entity;

        private readonly Repository<PaymentCondition> _repository = new Repository<PaymentCondition>();

        /// <summary>
        /// Raised only after a valid save, once Back has been called, with a null argument.
        /// </summary>
        public EventHandler CallbackEventHandlerPaymentCondiction;

        #endregion

        #region .: Metodos :.

        public PopUpDetailPaymentCondition(PaymentCondition PaymentCondition)
        {
            InitializeComponent();
            _entity = PaymentCondition;
            // For day-interval conditions commas become dots before binding, so "30,60" is shown
            // as "30.60"; other types keep their value untouched.
            _entity.IntervalDays = _entity.TypePaymentCondition == ETypePaymentCondition.IntervalDays ? _entity.IntervalDays = _entity.IntervalDays.Replace(",", ".") : _entity.IntervalDays;
            BindingContext = _entity;
            // Leaves 30 units of the session's screen width as margin around the popup.
            WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }
        #endregion

        #region .: Eventos :.

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {

            await _animation.AnimateAsync(sender);
            // The spinner replaces the save label while work runs; each exit path below swaps them
            // back.
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            //Validação do post
            var validator = new PaymentConditionFluentValidation();
            // Commas (from an earlier save that did not finish) become dots, every character that
            // is not a digit or dot is dropped, and then dots become commas again for day terms,
            // so a day term typed "30.60" is saved as "30,60".
            _entity.IntervalDays = _entity.IntervalDays?.Replace(",", ".").OnlyNumbersAndDot();
            _entity.IntervalDays = _entity.TypePaymentCondition == ETypePaymentCondition.IntervalDays ? _entity.IntervalDays = _entity.IntervalDays.Replace(".", ",") : _entity.IntervalDays;

            // Only day-interval terms get this check, and a value of "0" or an empty string stops
            // the save before the validator runs.
            if (_entity.TypePaymentCondition == ETypePaymentCondition.IntervalDays)
                if (_entity.IntervalDays == "0" || string.IsNullOrEmpty(_entity.IntervalDays))
                {
                    await _messages.Show("Verifique o prazo informado. Não poder ser 0 ou em branco", true, ETypeAlert.Error);
                    LabelSave.IsVisible = true;
                    ImageLoading.IsVisible = false;
                    return;
                }

            var validationResult = validator.Validate(_entity);

            if (validationResult.IsValid)
            {

                // Without mobile data the API call is skipped, and the entity is stored locally
                // with its Sync and New flags as they were.
                if (Session.Dashboard.MobileDataOn)
                {

                    //Executa Post
                    ServicePaymentConditionAPI requestforrecovery = new ServicePaymentConditionAPI(null);
                    // The response replaces _entity, so the Errors check and the local save below
                    // use what the API returned.
                    _entity = await requestforrecovery.PostPutPaymentCondition(_entity);

                    if (_entity.Errors.Any())
                    {
                        await _messages.Show("Ocorreu um erro ao cadastrar / atualizar condição de pagamento. Tente novamente", true, ETypeAlert.Error);
                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                        return;
                    }

                    // After a successful post the record is marked as synchronized and no longer
                    // new.
                    _entity.Sync = false;
                    _entity.New = false;
                }

                if (!_entity.Errors.Any()) //Persiste
                {
                    _repository.AddOrUpdate(_entity, false);
                }

                Back();
                CallbackEventHandlerPaymentCondiction?.Invoke(this, null);
            }
            else
            {
                // All validator messages are shown together in one alert, and the popup stays
                // open.
                await _messages.Show(validationResult.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
            }

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;

        }

        async void TapGestureRecognizerSelectInstallments_Tapped(object sender, EventArgs e)
        {
            // For installment conditions IntervalDays holds the current count, which preselects
            // the picker; any other type starts it at 1.
            var Installments = _entity.TypePaymentCondition == ETypePaymentCondition.Installments ? _entity.IntervalDays.ToInt() : 1;
            var _popUpSelectinstallments = new PopUpSelectinstallments(Installments);
            _popUpSelectinstallments.CallbackEventHandlerPopUpSelectinstallments += CallbackEventHandlerPopUpSelectinstallments;
            await PopupNavigation.Instance.PushAsync(_popUpSelectinstallments);
        }

        private void CallbackEventHandlerPopUpSelectinstallments(object sender, InstallmentsView e)
        {
            // IntervalDays is reused to store the chosen installment count as text.
            _entity.IntervalDays = e.Installments.ToString();
            LabelSelectInstallments.Text = e.Description;
            LabelSelectInstallments.TextColor = ColorsApp.LabelDefault;
        }

        async void TapGestureRecognizerSelectTypeCondiction_Tapped(object sender, EventArgs e)
        {
            var _popUpSelectTypePaymentCondiction = new PopUpSelectTypePaymentCondiction(_entity.TypePaymentCondition);
            _popUpSelectTypePaymentCondiction.CallbackEventHandlerSelectedTypePaymentCondition += CallbackEventHandlerSelectedTypePaymentCondition;
            await PopupNavigation.Instance.PushAsync(_popUpSelectTypePaymentCondiction);
        }

        private void CallbackEventHandlerSelectedTypePaymentCondition(object sender, TypePaymentConditionView e)
        {
            // Resetting to "1" keeps a value from the previous type, such as the day list "30,60",
            // from being read as an installment count.
            _entity.IntervalDays = "1";
            _entity.TypePaymentCondition = e.TypePaymentCondition;
            LabelSelectTypePaymentCondiction.Text = e.TypePaymentConditionDescription;
            LabelSelectTypePaymentCondiction.TextColor = ColorsApp.LabelDefault;
        }

        #endregion
    }
}
