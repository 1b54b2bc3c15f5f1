using Xamarin.Forms.Xaml;


namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAccountsReceivable : Common.ViewBase
    {
    }
}
