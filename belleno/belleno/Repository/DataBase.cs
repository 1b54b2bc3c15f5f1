/*
 * Opens the app's SQLite connection through the platform service registered for
 * IDatabaseConnection, and runs schema-wide operations on it. DropAllTables lists every table in
 * sqlite_master and drops each one by name. CreateAllTables creates one table per model type.
 * Every Repository<TEntity> builds its own DataBase and reads its public conn field. Running
 * DropAllTables and then CreateAllTables leaves an empty schema with every listed table present.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Interface;
using _belleno.Model;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Fiscal;
using _belleno.Model.Financial;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;

using SQLite;

using Xamarin.Essentials;
using Xamarin.Forms;
using _belleno.Model.Global;

namespace _belleno.Repository
{
    public class DataBase
    {
        /// <summary>
        /// Public and assigned once in the constructor; repositories read it directly instead of
        /// opening a connection of their own.
        /// </summary>
        public SQLiteConnection conn;


        public DataBase()
        {
            // Each new DataBase repeats this lookup, so whether repositories share one underlying
            // connection depends on the platform implementation.
            conn = DependencyService.Get<IDatabaseConnection>().Connection();
        }


        public void DropAllTables()
        {
            var sql = "SELECT name FROM sqlite_master WHERE type = 'table'";

            // The list is fully read before the loop starts, so dropping tables inside the loop
            // does not change what is being enumerated.
            var tables = conn.Query<TableName>(sql);

            foreach (TableName IlvTable in tables)
            {
                // Table names are concatenated into the statement exactly as they appear in
                // sqlite_master.
                conn.Execute("DROP TABLE " + IlvTable.name, "");
            }
        }

        /// <summary>
        /// sqlite-net's CreateTable creates a table only when it is absent and adds columns for new
        /// properties, so calling this on an existing database keeps its rows.
        /// </summary>
        public void CreateAllTables()
        {
            conn.CreateTable<Company>();
            conn.CreateTable<ParametersFiscalInvoiceFlexDocs>();
            conn.CreateTable<DashboardView>();
            conn.CreateTable<AlertView>();
            conn.CreateTable<ParametersMobile>();
            conn.CreateTable<DashboardViewOnlineView>();
            conn.CreateTable<ApplicationUser>();
            conn.CreateTable<FiscalInvoice>();
            conn.CreateTable<FiscalInvoiceReferenced>();
            conn.CreateTable<TributeNCMState>();
            conn.CreateTable<TributeNCM>();
            conn.CreateTable<FormPayment>();
            conn.CreateTable<PaymentCondition>();
            conn.CreateTable<AccountBank>();
            conn.CreateTable<BankSlip>();
            conn.CreateTable<BankSlipInstructions>();
            conn.CreateTable<BankSlipDefaultInstructions>();
            conn.CreateTable<BankSlipDefaultInterestFineDiscount>();
            conn.CreateTable<BankSlipDefaultPaymentNotification>();
            conn.CreateTable<AccountsReceivableRelease>();
            conn.CreateTable<KeyPIX>();
            conn.CreateTable<Client>();
            conn.CreateTable<Brand>();
            conn.CreateTable<Category>();
            conn.CreateTable<Product>();
            conn.CreateTable<TypeUnit>();
            conn.CreateTable<Sale>();
            conn.CreateTable<SaleItem>();
            conn.CreateTable<SaleFormPayment>();
            conn.CreateTable<SalePaymentCondition>();
            conn.CreateTable<TypeSale>();
            conn.CreateTable<Salesman>();
        }

        /// <summary>
        /// Receives the single name column returned by the sqlite_master query.
        /// </summary>
        private class TableName
        {
            public string name { get; set; }
        }
    }
}
