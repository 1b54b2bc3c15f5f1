/*
 * Edits an expense type shown in a popup: the entity passed in is bound to the form, checked by a
 * validator when Save is tapped, stamped with the current time and, when mobile data is on, sent
 * to the API before listeners are told and the popup closes. A loading image replaces the Save
 * label for the whole save and also blocks repeated taps.
 */
using System;
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Service;
using System.Linq;
using static _belleno.Common.Enums;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailTypeExpense : ViewBasePopUp
    {
        /// <summary>
        /// Raised only after a successful save; it carries the saved entity when opened from a
        /// detail screen, and null otherwise.
        /// </summary>
        public event EventHandler<TypeExpense> CallbackEventHandlerTypeExpense;

        #region [ PROPRIEDADES ]

        protected TypeExpense _entity;
        /// <summary>
        /// Chooses both the width margin (40 instead of 30) and whether one or two popups are
        /// closed after saving.
        /// </summary>
        protected bool _fromDetail;

        #endregion

        #region [ CONSTRUTORES ]

        public PopUpDetailTypeExpense(TypeExpense typeExpense, bool fromDetail = false)
        {
            InitializeComponent();

            _fromDetail = fromDetail;
            _entity = typeExpense;
            BindingContext = _entity;

            //Configuração de layout, ajusta ao tamanho do dispositivo
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - ((_fromDetail) ? 40 : 30);
        }

        #endregion

        #region [ EVENTOS ]

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A visible loading image means a save is already running, so the tap is ignored.
            if (ImageLoading.IsVisible)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            var validation = new _belleno.FluentValidation.TypeExpenseValidation();
            var result = validation.Validate(_entity);

            if (result.IsValid)
            {
                _entity.UpdatedAt = DateTime.Now;

                if (Session.Dashboard.MobileDataOn)
                {
                    var typeExpenseApi = new ServiceTypeExpenseApi();
                    // Replaces _entity with the API's result; BindingContext still holds the
                    // instance passed to the constructor.
                    _entity = await typeExpenseApi.PostPutTypeExpense(_entity);

                    if (_entity.Errors.Any())
                    {
                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                        await _messages.Show(@"Ocorreu um erro ao cadastrar / atualizar o tipo de despesa. Tente novamente", true, ETypeAlert.Error, 1, true, false);
                        return;
                    }
                }

                if (_fromDetail)
                {
                    CallbackEventHandlerTypeExpense?.Invoke(this, _entity);
                    // Pops twice, closing this popup and the one beneath it.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    CallbackEventHandlerTypeExpense?.Invoke(this, null);
                    Back();
                }
            }
            else
            {
                await _messages.Show(result.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);
            }

            // Restores the Save label after a validation failure or a finished save; an API error
            // has already restored it before returning.
            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        #endregion
    }
}
