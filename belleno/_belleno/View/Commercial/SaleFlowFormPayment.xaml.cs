/*
 * Lets the user choose a payment method for the sale in Session.SaleCurrent and moves the flow to
 * the next step. The list is reloaded, ordered by Name, each time the page appears. A tap records
 * the choice on the sale, then opens the condition page, the PIX key page or the summary page.
 */
using System;
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Repository;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SaleFlowFormPayment : ViewBase
  {
    private Repository<FormPayment> _repository = new Repository<FormPayment>();

    public SaleFlowFormPayment()
    {
      InitializeComponent();

      LabelTitle.Text = Session.SaleCurrent.TypeSale.NameCapitalize;
    }

    private void LoadListView()
    {
      LW.ItemsSource = _repository.GetAll("Name", false);
    }

    protected override void OnAppearing()
    {
      this.LoadListView();

      base.OnAppearing();
    }

    private async void LW_ItemTapped(object sender, EventArgs e)
    {
      await _animation.AnimateAsync(sender);

      // The tapped element is taken to be a Frame whose BindingContext is the FormPayment item.
      var parameter  = (sender as Frame);

      var fp = parameter.BindingContext as FormPayment;

      // Clearing first leaves exactly one payment entry, so a later tap replaces the choice
      // instead of adding to it.
      Session.SaleCurrent.SaleFormPayment.Clear();
      Session.SaleCurrent.SaleFormPayment.Add(new SaleFormPayment()
      {
        SaleId = Session.SaleCurrent.SaleId,
        FormPaymentId = fp.FormPaymentId
      });

      Session.SaleCurrent.FormPayment = fp;

      // The condition check comes first, so a method named PIX that has a condition still goes to
      // the condition page.
      if (fp.HasCondition)
      {
				await Navigation.PushModalAsync(new SaleFlowPaymentCondition(looseBankSlip: false));
			}
      else if(fp.Name == "PIX")
      {
        // Clears a condition left over from an earlier choice that had one.
        Session.SaleCurrent.PaymentCondition = null;

        await Navigation.PushModalAsync(new SaleFlowKeyPIX());
      }
      else
      {
        Session.SaleCurrent.PaymentCondition = null;

        await Navigation.PushModalAsync(new SaleFlowResume(false, false, false));
      }
    }
  }
}
