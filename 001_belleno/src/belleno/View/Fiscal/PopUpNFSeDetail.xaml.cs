using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    public partial class PopUpNFSeDetail : ViewBasePopUp
    {
        /// <summary>
        /// Caller must assign these before the popup appears; they are read only in OnAppearing, so
        /// later changes do not refresh the labels.
        /// </summary>
        public string number, accessKey, result;

        public PopUpNFSeDetail()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Null fields concatenate as empty, leaving just the label prefix.
            LabelNumber.Text = "Número da NFSe: " + number;
            LabelKeyAccess.Text = "Chave de acesso: " + accessKey;
            LabelResult.Text = "XML de retorno: " + result;
        }
    }
}
