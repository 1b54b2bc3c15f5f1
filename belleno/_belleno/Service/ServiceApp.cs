/*
 * Stores caller-supplied objects in the static Session fields (user, company, device data,
 * dashboard and sync status) and reads the device's last known location. Each update method
 * replaces the Session reference with the caller's object, so later readers of Session see that
 * same object. GetLocation does not let exceptions escape: it logs them and returns the view model
 * it started with.
 */
using System;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Model.Authentication;
using _belleno.Model.Administration;
using _belleno.Repository;
using _belleno.Model.Global;
using Xamarin.Essentials;

namespace _belleno.Service
{
    public class ServiceApp
    {
        /// <summary>
        /// Atualiza dados na sessão ApplicationUser
        /// </summary>
        /// <param name="ApplicationUser"></param>
        public void AtualizarSessionAppApplicationUser(ApplicationUser ApplicationUser)
        {
            Session.ApplicationUser = ApplicationUser;
        }

        /// <summary>
        /// Atualiza dados na sessão Company
        /// </summary>
        /// <param name="Company"></param>
        public void AtualizarSessionAppCompany(Company Company)
        {
            Session.Company = Company;
        }

        /// <summary>
        /// Atualiza dados na sessão ApplicationUser
        /// </summary>
        /// <param name="ApplicationUser"></param>
        public void AtualizarSessionAppParametros(ApplicationUser ApplicationUser)
        {
            Session.ApplicationUser = ApplicationUser;
        }

        /// <summary>
        /// Atualiza dados na sessão de DataDeviceAndApp
        /// </summary>
        /// <param name="dataDeviceAndApp"></param>
        public void AtualizarDadosDevice(DataDeviceAndApp dataDeviceAndApp)
        {
            Session.DataDeviceAndApp = dataDeviceAndApp;
        }

        public void UpdateDataDashboard(DashboardView dashboard)
        {
            Session.Dashboard = dashboard;
            // The dashboard's IsDarkTheme flag is copied into ThemeDashboard, so
            // Session.ThemeDashboard must already hold an instance before this call.
            Session.ThemeDashboard.IsDark = dashboard.IsDarkTheme;
        }

        /// <summary>
        /// Reinicia os dados na sessão de StatusSync
        /// </summary>
        public void AtualizarDadosStatusSync()
        {
            // Swaps in a new instance instead of resetting fields, so flags set during an earlier
            // sync, such as ErrorApi from the API services, start over.
            Session.StatusSync = new _belleno.Model.Global.Resume.StatusSyncView();
        }

        public async Task<LocationViewModel> GetLocation()
        {
            var objRetorno = new LocationViewModel();
            try
            {
                // Only the cached last fix is read, which can be null when the device has none;
                // then both coordinates keep their initial values.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    // ToString on a double uses the current culture, so the decimal separator
                    // follows the device locale, e.g. -23.55 can become "-23,55".
                    objRetorno.Longitude = location.Longitude.ToString();
                    objRetorno.Latitude = location.Latitude.ToString();
                }
            }
            catch (Exception ex)
            {

                // Any exception is logged with its message and a fixed detail text, and the view
                // model created at the start is still returned.
                var _repositoryLogApp = new RepositoryLogApp();
                _repositoryLogApp.Add(ex.Message ?? "", "Sem detalhes");
            }
            return objRetorno;
        }

    }
}
