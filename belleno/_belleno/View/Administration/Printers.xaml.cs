/*
 * Lists the devices returned by Bluetooth.ListDevices in a popup, lets the user pick one as the
 * Bluetooth printer, and runs test prints. The constructor loads the list. Tapping a row stores
 * the device in _device, and unless its address is already the saved one, SetDefault writes it to
 * the first ParametersMobile record and replaces Session.ParametersMobile. The panel visibility
 * follows IsPrinterSelected. The test-print handlers animate the tapped element first and then
 * call a PrintTests routine, and the refresh tap reloads the list.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Global;
using _belleno.Print;
using _belleno.Repository;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Printers : ViewBasePopUp
    {
        /// <summary>
        /// Set by the row tap and then read by SetDefault, so SetDefault must run only after this
        /// is assigned.
        /// </summary>
        private BluetoothDeviceViewModel _device;
        private readonly Repository<ParametersMobile> repositoryParametroMobile = new Repository<ParametersMobile>();
        /// <summary>
        /// Replaced on each listing. ItemsSource gets a ToList copy that holds the same item
        /// objects, so IsSelected changes made here show in the list.
        /// </summary>
        private ObservableCollection<BluetoothDeviceViewModel> _devices = new ObservableCollection<BluetoothDeviceViewModel>();
        public Printers()
        {
            InitializeComponent();
            ListarPrinters();
        }
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            _device = LW.SelectedItem as BluetoothDeviceViewModel;
            (sender as ListView).SelectedItem = null;

            // Tapping the printer that is already saved only shows a warning, with no write and no
            // counter change.
            if (_device.Address == Session.ParametersMobile.AddressImpressoraBluetooth)
            {
                await _messages.Show($"Impressora {_device.Name} já selecionada", true, ETypeAlert.Warning);
                return;
            }
            SetDefault();

        }
        private async void ListarPrinters()
        {
            LW.IsVisible = false;
            try
            {
                // Any exception from listing falls to the catch block, which hides everything
                // except the search-empty panel.
                _devices = await Bluetooth.ListDevices();

                if (_devices.Any())
                {
                    LW.IsVisible = true;
                    LW.ItemsSource = _devices.ToList();
                }
                else
                {
                    LW.IsVisible = false;
                }

                // These panels depend on the saved printer flag, not on the device list. For
                // example, with no printer saved, FrameEmpty shows and the options stay hidden
                // even when devices exist.
                FrameEmpty.IsVisible = !Session.ParametersMobile.IsPrinterSelected;
                StackLayoutOptions.IsVisible = Session.ParametersMobile.IsPrinterSelected;
                StackLayoutsearchLWEmpty.IsVisible = false;
            }
            catch (Exception)
            {
                _repositoryLogApp.Add("Problema ao acessar o bluetooth", "Gravar log");
                LW.IsVisible = false;
                FrameEmpty.IsVisible = false;
                StackLayoutsearchLWEmpty.IsVisible = true;
                StackLayoutOptions.IsVisible = false;
            }

        }
        private async void SetDefault()
        {
            // The first stored record is edited in place, and its inch setting is reset to the
            // 3-inch value on every selection.
            var parameterMobileNew = repositoryParametroMobile.GetFirst();
            parameterMobileNew.AddressImpressoraBluetooth = _device.Address;
            parameterMobileNew.NamePrinterBluetooth = _device.Name;
            parameterMobileNew.InchesBluetooth = EPolegasImpressoraBluetooth.ImpressaoEm3Polegadas;
            repositoryParametroMobile.Update(parameterMobileNew, false);

            Session.ParametersMobile = parameterMobileNew;

            Session.ParametersMobile.IsPrinterSelected = true;
            // Increments on each new selection, so picking two different printers in a row adds 2.
            Session.Dashboard.QuantityPrinters += 1;

            FrameEmpty.IsVisible = !Session.ParametersMobile.IsPrinterSelected;
            StackLayoutOptions.IsVisible = Session.ParametersMobile.IsPrinterSelected;
            StackLayoutsearchLWEmpty.IsVisible = false;

            // Clearing every item before marking the chosen one leaves exactly one item selected.
            _devices.ForEach(ew => { ew.IsSelected = false; });
            _device.IsSelected = true;
        }

        private async void TapGestureRecognizerImpressaoTesteSimpleSale_Tapped(object sender, EventArgs e)
        {
            // The animation is awaited, so printing starts only after it ends.
            await _animation.AnimateAsync(sender);

            await PrintTests.PrintSimpleSale();
        }
        private async void TapGestureRecognizerImpressaoTesteFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PrintTests.PrintFiscalInvoice();
        }
        private async void TapGestureRecognizerImpressaoTesteBoleto_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PrintTests.PrintBankSlip();
        }
        private async void TapGestureRecognizerImpressaoTesteSimples_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PrintTests.PrintTestConnect();
        }
        private async void TapGestureRecognizerUpdateList_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Runs without being awaited because ListarPrinters is async void.
            ListarPrinters();
        }
    }
}
