/*
 * Sets up a commission report page whose start and end date pickers are limited by a configured
 * look-back period. On appearing, it starts an unawaited LW call with the report URL and "POST",
 * resets both pickers to today, applies the minimum dates, colors the options image and disables
 * the empty-result label and the footer. Choosing a start date raises the end picker's minimum,
 * and tapping the options toggles the footer.
 */
using _belleno.Cache;
using _belleno.Common;
using _belleno.CustomClasses.General;
using _belleno.CustomClasses.Reports;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCommission : ViewBase
    {
        public ReportCommission()
        {
            InitializeComponent();
        }

        #region Methods

        protected override void OnAppearing()
        {
            // Not awaited, so the date and footer setup below runs while this call may still be in
            // progress.
            LWFireAndForget();

            DatePickerStart.Date = DateTime.Today;
            DatePickerEnd.Date = DateTime.Today;

            // Runs after both pickers are set to today, so the end minimum computed there is also
            // today.
            MinimumDate();

            if (ImageOptions != null)
                ImageOptions.BackgroundColor = Color.FromHex(ConfigurationSystem.Colors.Menu());

            if(LabelSearchLWEmpty != null)
                LabelSearchLWEmpty.IsEnabled = false;

            if(StackLayoutFooter != null)
                StackLayoutFooter.IsEnabled = false;

            base.OnAppearing();
        }

        public async void LWFireAndForget()
        {
            await LW.LWSerachStyle($"{ConfigurationWebApi.URLApi}MyReports/ReportCommission", "POST");
        }

        private void MinimumDate()
        {
            try
            {
                (int, string, string, int, string, string) parameterLogin = GeneralParameters.GetSingleInfo("C", "+", "Projeto");

                // Item4 is a day count back from today: 30 gives a start minimum thirty days ago,
                // while 0 keeps it at today.
                if(parameterLogin.Item4 != 0)
                    DatePickerStart.MinimumDate = DateTime.Today.AddDays(-parameterLogin.Item4);
                else
                    DatePickerStart.MinimumDate = Convert.ToDateTime(DateTime.Today.ToString("dd/MM/yyyy"));

                DatePickerEnd.MinimumDate = Convert.ToDateTime(GeneralFunctions.ZeroHour(DatePickerStart.Date).ToString("dd/MM/yyyy"));
            }
            catch 
            {
                DatePickerStart.MinimumDate = DateTime.Today;
                DatePickerEnd.MinimumDate = DateTime.Today;
            }
        }

        #endregion

        #region Commands

        private void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Keeps the end date from falling before a newly chosen start date.
            DatePickerEnd.MinimumDate = DatePickerStart.Date.Date;
        }

        private async void TapGestureRecognizerOpenOptions_Tapped(object sender, EventArgs e)
        {
            // IsEnabled and IsVisible change at once in both branches, and the 500 ms fade
            // follows.
            if (StackLayoutFooter.IsVisible == false)
            {
                StackLayoutFooter.IsEnabled = true;
                StackLayoutFooter.IsVisible = true;
                await StackLayoutFooter.FadeTo(1, 500);
            }
            else
            {
                StackLayoutFooter.IsEnabled = false;
                StackLayoutFooter.IsVisible = false;
                await StackLayoutFooter.FadeTo(0, 500);
            }
        }

        #endregion
    }
}
