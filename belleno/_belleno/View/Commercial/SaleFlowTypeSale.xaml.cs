/*
 * Lists sale types sorted by the [Order] column; tapping one stores it on the session's current
 * sale, then opens either the resume page or the product page, depending on the constructor flag.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;

namespace _belleno.View.Commercial
{

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SaleFlowTypeSale : ViewBase
  {

    /// <summary>
    /// Set once by the constructor; true sends a tap back to the resume page instead of continuing
    /// to products.
    /// </summary>
    bool _backToResume;
    Repository<TypeSale> _repository = new Repository<TypeSale>();

    public SaleFlowTypeSale(bool backToResume = false)
		{
			InitializeComponent();
      _backToResume = backToResume;

      LW.ItemsSource = _repository.GetAll("[Order]", false);
    }

    async void LW_ItemTapped(object sender, EventArgs e)
    {
      await _animation.AnimateAsync(sender);


      // The sender must be a Frame bound to a TypeSale, since element is dereferenced below.
      Object selectedItem = (sender as Frame).BindingContext;
      TypeSale element = selectedItem as TypeSale;

      // Both the id and the object are stored so the current sale holds a matching pair.
      Session.SaleCurrent.TypeSaleId = element.TypeSaleId;
      Session.SaleCurrent.TypeSale = element;

      if (_backToResume)
        await Navigation.PushModalAsync(new SaleFlowResume(false, false, false));
      else
					await Navigation.PushModalAsync(new SaleFlowProduct(false));

    }



  }
}
