/*
 * Shows a popup for creating or editing one expense, using the ExpenseListView passed in as both
 * the binding context and the object that is saved. The constructor fills in the owning user for
 * new entries and lets only admins use the salesman section. Choosing an expense type or a
 * salesman opens a child popup, and that popup's callback writes the choice into the same entity.
 * Save validates the entity and then posts it, while Delete removes it by its ExpenseId; after
 * either succeeds, the popup calls Back and raises CallbackEventHandlerExpense.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Model.Financial.Resume;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailExpense : ViewBasePopUp
    {        
        protected ExpenseListView _entity;
        /// <summary>
        /// Raised with a null ExpenseView after a save or delete succeeds, so subscribers learn
        /// only that the event happened.
        /// </summary>
        public EventHandler<ExpenseView> CallbackEventHandlerExpense;
        private readonly ServiceExpenseApi _serviceExpenseApi;
        public PopUpDetailExpense(ExpenseListView Expense)
        {
            _serviceExpenseApi = new ServiceExpenseApi(null);

            InitializeComponent();

            _entity = Expense;

            BindingContext = _entity;

            // A new expense is assigned to the logged-in user; an existing one keeps the user it
            // already has.
            _entity.ApplicationUserId = _entity.New ? Session.ApplicationUser.ApplicationUserId : _entity.ApplicationUserId;
            LabelSelectSalesman.Text = _entity.New ? Session.ApplicationUser.FullName : _entity.ApplicationUser;
            LabelSelectSalesman.TextColor = ColorsApp.LabelDefault;

            // Non-admin users cannot change which salesman the expense belongs to.
            StackLayoutReporInvoiceSalesman.IsEnabled = Session.ApplicationUser.IsAdmin;

            // The popup is 30 units narrower than the screen.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image replaces the save label while the work runs; both are switched
            // back after the validation branch and the API branch alike.
            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            var ExpenseFluentValidation = new ExpenseFluentValidation();
            var validationResult = ExpenseFluentValidation.Validate(_entity);
            if (validationResult.IsValid)
            {
                var PostPutExpense = await _serviceExpenseApi.PostPutExpense(_entity);
                // API errors are joined with commas into one message, so the errors "A" and "B"
                // become "A,B".
                if (PostPutExpense.Errors.Any())
                    await _messages.Show(string.Join(",", PostPutExpense.Errors.ToArray()) ?? "", true, ETypeAlert.Error);
                else
                {
                    Back();
                    CallbackEventHandlerExpense?.Invoke(this, null);
                }
            }
            else
                await _messages.Show(validationResult.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        private async void TapGestureRecognizerDelete_Tapped(object sender, EventArgs e)
        {
            var DeletExpense = await _serviceExpenseApi.DeleteExpense(_entity.ExpenseId);
            if (DeletExpense.Errors.Any())
                await _messages.Show(string.Join(",", DeletExpense.Errors.ToArray()) ?? "", true, ETypeAlert.Error);
            else
            {
                CallbackEventHandlerExpense?.Invoke(this, null);
                Back();
            }
        }

        private async void TapGestureRecognizerTypeExpense_Tapped(object sender, EventArgs e)
        {
            var popUpSelectTypeExpense = new PopUpSelectTypeExpense();
            popUpSelectTypeExpense.CallbackEventHandlerTypeExpenseSelected += CallbackEventHandlerTypeExpenseSelected;
            await PopupNavigation.Instance.PushAsync(popUpSelectTypeExpense);
        }

        private void CallbackEventHandlerTypeExpenseSelected(object sender, TypeExpense e)
        {
            // A null selection is ignored, leaving the entity and the label unchanged.
            if (e == null)
                return;

            _entity.TypeExpenseId = e.TypeExpenseId;
            LabelSelecionarTypeExpense.Text = e.Name;
            // The label color follows the dashboard theme so the text stays readable on dark and
            // light backgrounds.
            LabelSelecionarTypeExpense.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        private async void TapGestureRecognizerSelectSalesman_Tapped(object sender, EventArgs e)
        {
            var popUpSelectUser = new PopUpSelectSalesman(false, false);
            popUpSelectUser.CallbackEventSalesmanSelected += CallbackEventSalesmanSelected;
            await PopupNavigation.Instance.PushAsync(popUpSelectUser);
        }

        private void CallbackEventSalesmanSelected(object sender, Salesman e)
        {
            if (e == null)
                return;

            LabelSelectSalesman.Text = e.SalesmanName;
            LabelSelectSalesman.TextColor = ColorsApp.LabelDefault;
            // The entity stores the user id, while the label shows the salesman's name.
            _entity.ApplicationUserId = e.ApplicationUserId;
        }

    }
}
