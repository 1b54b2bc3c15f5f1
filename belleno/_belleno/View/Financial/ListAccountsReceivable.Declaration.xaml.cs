using Xamarin.Forms.Xaml;


namespace _belleno.View.Financial
{
    public partial class ListAccountsReceivable : _belleno.Common.ViewBase
    {
    }
}
