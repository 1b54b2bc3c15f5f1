/*
 * Handles the taps on the main dashboard page. Nearly every handler first awaits the shared
 * `_animation` on the tapped element, then opens a modal page, pushes a popup or flips a setting.
 * The setting toggles change values in `Session.Dashboard` (and the theme), update which panels
 * are visible and write the change back through `RepositoryDashboard`. The mobile-data toggle
 * switches between online and offline work, then either reloads the online figures or shows the
 * offline labels, and finally reruns `Setup`. `LoadReport` fills the invoice totals from
 * `_dashBoard` and sizes and places two seven-bar week charts, scaled to `maxHeight` and spread
 * across `maxWidth`.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.View.Administration;
using _belleno.View.Commercial;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    public partial class MainPage : ContentPage
    {
        private async void TapGestureRecognizerReports_TappedAsync(object sender, EventArgs e)
        {
            // The tap animation is awaited first, so the report list opens only after the tapped
            // element's feedback has finished; later handlers follow the same order.
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListReport(ETypeMenu.Geral));
        }

        private async void TapGestureRecognizerPrinters_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Opened as an animated popup on the shared Rg.Plugins.Popup stack, not pushed onto
            // the page's modal navigation stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new View.Administration.Printers(), true);
        }

        private async void TapGestureRecognizerAbout_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new View.Administration.PopUpAbout(), true);
        }

        private async void TapGestureRecognizerNewSale_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            FlowNewSale(false);
        }

        private async void TapGestureRecognizerNewClient_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Passes a fresh `Client` with `New` set, so the detail popup gets a record that has
            // not been loaded from anywhere.
            var openSale = new Commercial.PopUpDetailClient(new Client { New = true });
            // The save event is subscribed before the popup is pushed, so no save raised while the
            // popup is open is missed.
            openSale.CallbackEventClientSave += CallbackEventClientSave;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(openSale, true);
        }

        private void CallbackEventClientSave(object sender, Client e)
        {

        }

        private async void TapGestureRecognizerStock_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new Commercial.ListStock());
        }

        private async void TapGestureRecognizerSync_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new Administration.Synchronize(false));
        }

        private async void TapGestureRecognizerExpenses_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new Financial.ListExpense());
        }

        private async void TapGestureRecognizerCompany_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var pp = new Administration.PopUpDetailMyCompany();
            // Subscribing before the push lets `CallbackEventCompany` refresh this page's header
            // whenever the popup reports a company.
            pp.CallbackEventCompany += CallbackEventCompany;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pp, true);
        }

        private void CallbackEventCompany(object sender, Company e)
        {
            // Copies the logo and trade name from the `Company` the popup passes back straight
            // into the header controls.
            CachedImageLogo.Source = e.Photo;
            LabelNameFantasy.Text = e.NameFantasy;
        }

        private async void TapGestureRecognizerApplicationUser_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Authentication.PopUpDetailMyAccount(), true);
        }

        private async void TapGestureRecognizerAlerts_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new Administration.Warning());
        }

        private async void TapGestureRecognizerChangeDash_Tapped(object sender, EventArgs e)
        {

            await _animation.AnimateAsync(sender);

            // The flag is flipped before the four panels read it, so all of them take the new
            // state; `true` shows the chart layout and `false` hides all four.
            Session.Dashboard.IsGraphicViewModeDash = !Session.Dashboard.IsGraphicViewModeDash;

            StackLayoutChartView.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            GridInvoice.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            AbsoluteLayoutHeader.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            AbsoluteLayoutFooter.IsVisible = Session.Dashboard.IsGraphicViewModeDash;

            var repository = new RepositoryDashboard();
            // Saves the whole session dashboard record, so the chosen view mode is still set the
            // next time the dashboard is loaded.
            repository.AddOrUpdate(Session.Dashboard, true);
        }

        private async void TapGestureRecognizerChangeDarkTheme_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            Session.ThemeDashboard.IsDark = !Session.ThemeDashboard.IsDark;
            // Copies the theme flag into the dashboard record, because that record, not
            // `ThemeDashboard`, is what gets saved below.
            Session.Dashboard.IsDarkTheme = Session.ThemeDashboard.IsDark;

            App.ChangeTheme(Session.ThemeDashboard.IsDark, false);

            var repository = new RepositoryDashboard();
            repository.AddOrUpdate(Session.Dashboard, true);

            // Runs after `App.ChangeTheme`, so the status bar colour is set from the theme that is
            // now active.
            StatusBarColor.SetStatusBarColor();

        }


        private async void TapGestureRecognizerReloadOnline_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // None of these three calls is awaited, so `loadShorcute` and `Setup(true)` begin as
            // soon as `LoadDashboardOnline` yields, without waiting for it to finish.
            LoadDashboardOnline();
            loadShorcute();
            Setup(true);
        }

        private async void TapGestureRecognizerChangeMobileData_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Blocks only the offline-to-online switch while an offline sync is pending; going
            // from online to offline is always allowed. The message asks the user to sync before
            // switching to Online mode.
            if (Session.Dashboard.SyncPending && !Session.Dashboard.MobileDataOn)
            {
                await _messages.Show("Existe sincronização Offline pendente. Realize sincronização antes de mudar para modo Online");
                return;
            }

            // The flag is toggled before `loadShorcute`, so the shortcuts are rebuilt for the new
            // mode.
            Session.Dashboard.MobileDataOn = !Session.Dashboard.MobileDataOn;

            loadShorcute();

            var repository = new RepositoryDashboard();
            // Saves only the `MobileDataOn` column, as the string "1" or "0", not the whole
            // dashboard record the other toggles save.
            repository.UpdateGeneric("Dashboard", "MobileDataOn", (Session.Dashboard.MobileDataOn ? "1" : "0"));

            var strOnline = Session.Dashboard.MobileDataOn ? "Online" : "Offline";
            var strWarning = Session.Dashboard.MobileDataOn ? "A partir de agora o 360 irá trabalhar no modo online, todos as vendas, estoque, cadastros serão sincronizadas automaticamente" :
                                                              "A partir de agora o 360 irá trabalhar no modo offline. Para cada nova venda, cadastro realize manualmente a sincronização, não aconselhável para empresas com equipe de vendas";

            // Shows two lines: the new status, then a note on what it means for syncing. Switching
            // online uses a Success alert and switching offline uses a Warning alert.
            await _messages.Show(new List<string> { "Você alterou o status para " + strOnline, strWarning }, true, Session.Dashboard.MobileDataOn ? ETypeAlert.Success : ETypeAlert.Warning);

            if (Session.Dashboard.MobileDataOn)
            {
                // Online: awaits the online figures, so the `Setup(true)` below runs only after
                // they are loaded.
                await LoadDashboardOnline();
            }
            else
            {
                // Offline: no online load will run, so each figure label is shown with its loading
                // image hidden, the chart panels go back to the saved graphic-mode setting and the
                // week-chart loader is hidden.
                LabelQuantitySalesHistoric.IsVisible = true;
                ImageLoadingLabelQuantitySalesHistoric.IsVisible = false;
                LabelQuantitySales.IsVisible = true;
                ImageLoadingLabelSales.IsVisible = false;
                LabelQuantityProduct.IsVisible = true;
                ImageLoadingLabelQuantityProduct.IsVisible = false;
                LabelQuantityReports.IsVisible = true;
                ImageLoadingLabelQuantityReports.IsVisible = false;
                StackLayoutChartView.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                GridInvoice.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                AbsoluteLayoutFooter.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                AbsoluteLayoutHeader.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                ImageLoadingChartViewWeek.IsVisible = false;
            }

            await Setup(true);
        }

        /// <summary>
        /// Contains no await, so it runs to the end synchronously. `_dashBoard`, `maxHeight` and
        /// `maxWidth` must already be set before it is called.
        /// </summary>
        public async void LoadReport()
        {
            LabelToday.Text = _dashBoard.InvoiceCurrentDay.FormatBRLNoSign();
            LabelWeek.Text = _dashBoard.InvoiceCurrentWeek.FormatBRLNoSign();
            LabelLastWeek.Text = _dashBoard.InvoiceLastWeek.FormatBRLNoSign();
            LabelMonth.Text = _dashBoard.InvoiceCurrentMonth.FormatBRLNoSign();
            LabelYear.Text = _dashBoard.InvoiceCurrentYear.FormatBRLNoSign();

            // Builds one entry per weekday, Monday to Sunday. Each holds this week's invoice in
            // `Value` and the same weekday of the previous week in `ValueLast`.
            var values = new List<Model.Global.Resume.DashboardViewOnlineView>
            {
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Monday, Value = _dashBoard.InvoiceCurrentMonday, ValueLast = _dashBoard.InvoiceCurrentLastMonday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Tuesday, Value = _dashBoard.InvoiceCurrentTuesday, ValueLast = _dashBoard.InvoiceCurrentLastTuesday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Wednesday, Value = _dashBoard.InvoiceCurrentWednesday, ValueLast = _dashBoard.InvoiceCurrentLastWednesday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Thursday, Value = _dashBoard.InvoiceCurrentThursday, ValueLast = _dashBoard.InvoiceCurrentLastThursday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Friday, Value = _dashBoard.InvoiceCurrentFriday, ValueLast = _dashBoard.InvoiceCurrentLastFriday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Saturday, Value = _dashBoard.InvoiceCurrentSaturday, ValueLast = _dashBoard.InvoiceCurrentLastSaturday },
                new Model.Global.Resume.DashboardViewOnlineView { DayOffWeek = DayOfWeek.Sunday, Value = _dashBoard.InvoiceCurrentSunday, ValueLast = _dashBoard.InvoiceCurrentLastSunday },
            };

            // The list always has seven entries, so `FirstOrDefault` returns an entry here and
            // `.Value` is the week's largest current value.
            var maxValue = values.OrderByDescending(ew => ew.Value).FirstOrDefault().Value;

            foreach (var item in values.OrderBy(ew => ew.Value))
            {
                // Only positive days are scaled; other entries keep their `HeightGraphic`
                // unchanged. A positive value means `maxValue` is positive, so the division is
                // never by zero.
                if (item.Value > 0)
                {
                    // Each bar's height is its value as a share of the largest value. With
                    // `maxHeight` 100, a maximum of 500 and a day of 250: percent is 50, so the
                    // height is 100 × 0.5 = 50.
                    var percent = (item.Value / maxValue) * 100;
                    item.HeightGraphic = (Convert.ToDecimal(maxHeight) * (percent / 100)).ToDouble();
                }
            }

            // The same scaling is applied separately to the previous week, so each week's tallest
            // bar reaches `maxHeight` on its own.
            var maxValueLastWeek = values.OrderByDescending(ew => ew.ValueLast).FirstOrDefault().ValueLast;

            foreach (var item in values.OrderBy(ew => ew.ValueLast))
            {
                if (item.ValueLast > 0)
                {
                    var percent = (item.ValueLast / maxValueLastWeek) * 100;
                    item.HeightGraphicLast = (Convert.ToDecimal(maxHeight) * (percent / 100)).ToDouble();
                }
            }

            // Looks up each weekday's entry by `DayOfWeek`; the entries hold both heights, and
            // these variables are read for `HeightGraphicLast`.
            var mondayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Monday);
            var tuesdayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Tuesday);
            var wednesdayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Wednesday);
            var thursdayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Thursday);
            var fridayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Friday);
            var saturdayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Saturday);
            var sundayLast = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Sunday);

            // Looks up the same entries again, read here for the current week's `HeightGraphic`.
            var monday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Monday);
            var tuesday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Tuesday);
            var wednesday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Wednesday);
            var thursday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Thursday);
            var friday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Friday);
            var saturday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Saturday);
            var sunday = values.FirstOrDefault(ew => ew.DayOffWeek == DayOfWeek.Sunday);

            // Leaves 75 units of the width for margins and divides the rest into six gaps between
            // seven bars. With `maxWidth` 375: 300 / 6 = 50 per step.
            var wdAvailable = maxWidth - 75;
            var value = wdAvailable / 6;

            // The previous-week bars start 7 units to the right of the current-week bars, so each
            // pair of bars stands side by side.
            var right = maxWidth - 35;
            var right2 = maxWidth - 28;

            // Positions go right to left from Sunday through Monday to Saturday. With `maxWidth`
            // 375 they are 340, 290, 240, 190, 140, 90 and 40.
            var x = right;
            var x2 = right - value;
            var x3 = x2 - value;
            var x4 = x3 - value;
            var x5 = x4 - value;
            var x6 = x5 - value;
            var x7 = x6 - value;

            // Previous-week positions follow the same steps from 347: 347, 297, 247 and so on down
            // to 47.
            var xLast = right2;
            var xLast2 = xLast - value;
            var xLast3 = xLast2 - value;
            var xLast4 = xLast3 - value;
            var xLast5 = xLast4 - value;
            var xLast6 = xLast5 - value;
            var xLast7 = xLast6 - value;

            // Each bar is 5 units wide and starts at y 0, with its height taken from the scaled
            // value computed above.
            AbsoluteLayout.SetLayoutBounds(BoxViewSunday, new Rectangle(x, 0, 5, sunday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewMonday, new Rectangle(x2, 0, 5, monday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewTuesday, new Rectangle(x3, 0, 5, tuesday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewWednesday, new Rectangle(x4, 0, 5, wednesday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewThursday, new Rectangle(x5, 0, 5, thursday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewFriday, new Rectangle(x6, 0, 5, friday.HeightGraphic));
            AbsoluteLayout.SetLayoutBounds(BoxViewSaturday, new Rectangle(x7, 0, 5, saturday.HeightGraphic));

            // Previous-week bars use `HeightGraphicLast`, which was scaled against that week's own
            // maximum.
            AbsoluteLayout.SetLayoutBounds(BoxViewSundayLast, new Rectangle(xLast, 0, 5, sundayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewMondayLast, new Rectangle(xLast2, 0, 5, mondayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewTuesdayLast, new Rectangle(xLast3, 0, 5, tuesdayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewWednesdayLast, new Rectangle(xLast4, 0, 5, wednesdayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewThursdayLast, new Rectangle(xLast5, 0, 5, thursdayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewFridayLast, new Rectangle(xLast6, 0, 5, fridayLast.HeightGraphicLast));
            AbsoluteLayout.SetLayoutBounds(BoxViewSaturdayLast, new Rectangle(xLast7, 0, 5, saturdayLast.HeightGraphicLast));

            // The labels show the raw values, formatted without a currency sign, not the scaled
            // heights.
            LabelValueMonday.Text = _dashBoard.InvoiceCurrentMonday.FormatBRLNoSign();
            LabelValueTuesday.Text = _dashBoard.InvoiceCurrentTuesday.FormatBRLNoSign();
            LabelValueWednesday.Text = _dashBoard.InvoiceCurrentWednesday.FormatBRLNoSign();
            LabelValueThursday.Text = _dashBoard.InvoiceCurrentThursday.FormatBRLNoSign();
            LabelValueFriday.Text = _dashBoard.InvoiceCurrentFriday.FormatBRLNoSign();
            LabelValueSaturday.Text = _dashBoard.InvoiceCurrentSaturday.FormatBRLNoSign();
            LabelValueSunday.Text = _dashBoard.InvoiceCurrentSunday.FormatBRLNoSign();

            LabelValueMondayLast.Text = _dashBoard.InvoiceCurrentLastMonday.FormatBRLNoSign();
            LabelValueTuesdayLast.Text = _dashBoard.InvoiceCurrentLastTuesday.FormatBRLNoSign();
            LabelValueWednesdayLast.Text = _dashBoard.InvoiceCurrentLastWednesday.FormatBRLNoSign();
            LabelValueThursdayLast.Text = _dashBoard.InvoiceCurrentLastThursday.FormatBRLNoSign();
            LabelValueFridayLast.Text = _dashBoard.InvoiceCurrentLastFriday.FormatBRLNoSign();
            LabelValueSaturdayLast.Text = _dashBoard.InvoiceCurrentLastSaturday.FormatBRLNoSign();
            LabelValueSundayLast.Text = _dashBoard.InvoiceCurrentLastSunday.FormatBRLNoSign();
        }

        private async void TapGestureRecognizerCommercial_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Each of the four area buttons opens the same `ListMenus` page, filtered by the
            // `ETypeMenu` value passed in.
            await Navigation.PushModalAsync(new ListMenus(ETypeMenu.Commercial));
        }

        private async void TapGestureRecognizerFinancial_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListMenus(ETypeMenu.Financial));
        }

        private async void TapGestureRecognizerFiscal_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListMenus(ETypeMenu.Fiscal));
        }

        private async void TapGestureRecognizerAdministration_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListMenus(ETypeMenu.Administration));
        }
    }
}
