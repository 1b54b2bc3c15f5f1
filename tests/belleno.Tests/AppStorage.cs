using System;
using System.IO;
using System.Threading;
using _belleno.Common;
using _belleno.Model.Administration;
using _belleno.Model.Global;
using _belleno.Repository;
using Xunit;

namespace belleno.Tests
{
    /// <summary>
    /// The headless platform started as the device starts it, the app's SQLite file (through the app's own
    /// IDatabaseConnection) in a fresh folder, and the session values a signed-in start leaves.
    /// </summary>
    public sealed class AppStorage
    {
        public AppStorage()
        {
            Environment.SetEnvironmentVariable("BELLENO_DATA", Directory.CreateTempSubdirectory("belleno-core").FullName);
            // DependencyService finds the app's registrations in the loaded assemblies.
            GC.KeepAlive(typeof(_belleno.Droid.DatabaseConnection).Assembly);
            var ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
            });
            ui.Start();
            ui.Join();

            Session.ThemeDashboard ??= new ThemeDashboardView();
            Session.Dashboard = new DashboardView();
            Session.Company = new Company { CompanyId = Guid.NewGuid(), Name = "Loja Modelo", Document = "11222333000181" };
            new DataBase().CreateAllTables();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppStorage>
    {
    }
}
