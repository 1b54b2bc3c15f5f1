/*
 * Holds references to the named elements of a bank slip history page and fills them from its XAML
 * markup. __InitComponentRuntime first builds the page from the markup, then looks each element up
 * by name and stores it in the matching field, so the other parts of the class can reach the
 * header, total label, empty-state layout, loading image, list and footer.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace _belleno.View.Financial {
    public partial class ListHistoryBankSlip : _belleno.Common.ViewBase {

        /// <summary>
        /// Built with each page, so it carries the token of the user signed in when the page opens.
        /// It is constructed with null as its only argument.
        /// </summary>
        private Service.ServiceBankSlipHistoryApi _serviceApi = new Service.ServiceBankSlipHistoryApi(null);

        /// <summary>
        /// These element fields stay null until __InitComponentRuntime assigns them.
        /// </summary>
        private global::Xamarin.Forms.StackLayout StackLayoutHeader;
        private global::Xamarin.Forms.Label LabelTotal;
        private global::Xamarin.Forms.StackLayout LabelEmpty;
        private global::FFImageLoading.Forms.CachedImage ImageLoading;
        private global::Xamarin.Forms.ListView LW;
        private global::Xamarin.Forms.StackLayout StackLayoutFooter;
        private global::Xamarin.Forms.Frame ImageNew;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime() {
            // Must run before the lookups below, since loading the markup creates the elements and
            // the name scope they are found in.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ListHistoryBankSlip));
            // Each name string must match an element's x:Name in the markup, and the generic type
            // must match that element's type.
            StackLayoutHeader = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayoutHeader");
            LabelTotal = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelTotal");
            LabelEmpty = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "LabelEmpty");
            ImageLoading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "ImageLoading");
            LW = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "LW");
            StackLayoutFooter = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackLayoutFooter");
            ImageNew = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "ImageNew");
        }
    }
}
