using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    public partial class PopUpNFSeDetail : ViewBasePopUp
    {
        /// <summary>
        /// For the popup opened without an NFS-e: the caller assigns these before it appears; they
        /// are read only in OnAppearing, so later changes do not refresh the labels.
        /// </summary>
        public string number, accessKey, result;

        public PopUpNFSeDetail()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Opened with an NFS-e, the labels show its bound values.
            if (_entity != null)
                return;

            // Null fields concatenate as empty, leaving just the label prefix.
            LabelNumber.Text = "Número da NFSe: " + number;
            LabelKeyAccess.Text = "Chave de acesso: " + accessKey;
            LabelResult.Text = "XML de retorno: " + result;
        }
    }
}
