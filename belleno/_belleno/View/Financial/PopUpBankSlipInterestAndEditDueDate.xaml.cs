/*
 * Builds the visual tree of a popup from markup associated with this type, then binds each named
 * element of that tree to a field of the partial class. The popup groups due-date controls, two
 * checkboxes, a day entry, a list and cancel and save frames. Everything happens in one method, in
 * a fixed order: load first, look up names afterwards.
 */
namespace _belleno.View.Financial {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class PopUpBankSlipInterestAndEditDueDate : global::_belleno.Common.ViewBasePopUp {
        /// <summary>
        /// Code that reads any of these fields must run after this method, or the fields will still
        /// be null.
        /// </summary>
        void __InitComponentRuntime() {
            // This must come first, because each FindByName below searches the name scope that
            // this call creates.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PopUpBankSlipInterestAndEditDueDate));
            this.StacklayoutPopUp = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StacklayoutPopUp");
            this.StackLayoutWarnigPaymet = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayoutWarnigPaymet");
            // The generic argument is a project control type, so it has to match the type declared
            // for that name in the markup.
            this.DatePickerDueDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::_belleno.CustomRenderers.DatePickerSystem>(this, "DatePickerDueDate");
            this.StackLayoutFixDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayoutFixDate");
            this.CheckboxFixDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(this, "CheckboxFixDate");
            this.StackLayoutEditAllDates = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayoutEditAllDates");
            this.CheckboxThisMonth = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(this, "CheckboxThisMonth");
            this.EntryDaySelected = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::_belleno.CustomRenderers.EntrySystem>(this, "EntryDaySelected");
            this.LW = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "LW");
            this.LabelCurvedCornersCancel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "LabelCurvedCornersCancel");
            this.LabelCurvedCornersSave = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "LabelCurvedCornersSave");
            this.LabelSave = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelSave");
            // The loading image uses the CachedImage type from FFImageLoading, so the markup has
            // to declare that element with this same type.
            this.ImageLoading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "ImageLoading");
        }
    }
}
