/*
 * Shows a client report list fetched from the service, optionally limited to clients by birth
 * date. The constructor writes the endpoint and filter into the shared static Session before
 * calling LoadReport, because LoadReport builds its request URL from those Session values.
 * LoadReport numbers the returned rows, switches between the list and the empty label, and sets
 * the footer count. Pull-to-refresh reruns LoadReport.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using _belleno.Service;
using System.Linq;
using RestSharp;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportClients : ViewBase
    {
        /// <summary>
        /// Copied onto every row at load time so each list item can tell it belongs to a birthday
        /// listing.
        /// </summary>
        bool _isBirthDate = false;

        public List<Model.Commercial.Resume.TopClient> _r = new List<Model.Commercial.Resume.TopClient> { };
        ServiceApi _serviceApi = new ServiceApi();

        public ReportClients(string title, bool isBirthDate = false)
        {
            InitializeComponent();

            _isBirthDate = isBirthDate;

            // Keeps the footer hidden until the first load returns rows.
            StackLayoutFooter.BindingContext = new { IsFooter = false };
            LabelTitle.Text = title;

            _belleno.Common.Session.EndPointCurrent = EndPoint.ClientReport;
            _belleno.Common.Session.EndPointCurrentDownloadXlsx = EndPoint.ClientReportDownload;
            // The birthday filter is the only one this report has, so a filter left by another
            // screen (or by an earlier birthday listing) must not reach the request or the e-mail.
            _belleno.Common.Session.FiltersView.Filter = isBirthDate ? "?birthDate=true" : "";
            // The same flag with a leading "&", so it can be appended to a URL that already has a
            // query part.
            _belleno.Common.Session.EndPointCurrentParamaters = isBirthDate ? "&birthDate=true" : "";

            LoadReport();

            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                // LoadReport is async void and cannot be awaited, so this line runs once
                // LoadReport reaches its first pending await, not after the rows arrive.
                LW.IsRefreshing = false;
            });
        }

        async void LoadReport()
        {
            await StarLoading();            

            // For a birthday report the URL becomes EndPointCurrent + "?birthDate=true"; otherwise
            // it is the bare endpoint.
            _r = await _serviceApi.GetWSGeneric<Model.Commercial.Resume.TopClient>(_belleno.Common.Session.EndPointCurrent + _belleno.Common.Session.FiltersView.Filter, true);

            if (_r.Any())
            {
                int countRow = 1;
                // Post-increment numbers the rows from 1, so three clients get 1, 2 and 3.
                _r.ForEach(ew => { ew.RowNumber = countRow++; ew.IsReportByBirthDate = _isBirthDate; });
                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                // The footer binds to an anonymous object, so the XAML binds QuantityValues and
                // IsFooter.
                StackLayoutFooter.BindingContext = new { QuantityValues = _r.Count(), IsFooter = true };
                LW.ItemsSource = _r;

                
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                // Resets the count so a refresh that returns nothing does not leave the earlier
                // total showing.
                StackLayoutFooter.BindingContext = new { QuantityValues = 0, IsFooter = false };
            }

            await EndLoading(true); ;         
            
        }

        async void TapGestureRecognizerSendMail_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
          
        }

        async void TapGestureRecognizerPrint_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

           
        }

        /// <summary>
        /// Clearing the selection removes the highlight the tap leaves on the row.
        /// </summary>
        void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
