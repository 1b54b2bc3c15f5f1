using System;
using System.Collections.ObjectModel;
using System.Linq;
using _belleno.Common;
using _belleno.Model.Authentication;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Model.Financial.Resume;
using _belleno.Repository;
using System.Collections.Generic;
using _belleno.Model.Administration;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;

namespace _belleno.Common
{
    /// <summary>
    /// Process-wide state shared by every page; nothing here synchronises access, so writes from
    /// background threads are unguarded.
    /// </summary>
    public static class Session
    {
        public static ApplicationUser ApplicationUser { get; set; }

        public static DataDeviceAndApp DataDeviceAndApp { get; set; }

        /// <summary>
        /// Created with the session, so the services can flag an error before any sync screen ran.
        /// </summary>
        public static StatusSyncView StatusSync { get; set; } = new StatusSyncView();

        public static Company Company { get; set; }

        public static DashboardView Dashboard { get; set; }

        /// <summary>
        /// Defaults to true until something sets it otherwise.
        /// </summary>
        public static bool Production { get; set; } = true;

        public static List<ListMenu> ListMenus { get; set; }

        public static ThemeDashboardView ThemeDashboard { get; set; }

        public static ParametersMobile ParametersMobile { get; set; }

        /// <summary>
        /// Venda
        /// </summary>
        public static Sale SaleCurrent { get; set; } = null;

        /// <summary>
        /// Venda - Lista de Products
        /// </summary>
        public static ObservableCollection<Product> Product { get; set; } = null;

        /// <summary>
        /// Venda - Lista Type Sale
        /// </summary>
        public static IEnumerable<TypeSale> TypeSale { get; set; } = null;

        /// <summary>
        /// Venda - Lista Account Bank
        /// </summary>
        public static IEnumerable<AccountBank> AccountBank { get; set; } = null;

        //Financeiro
        /// <summary>
        /// Boleto - Juros
        /// </summary>
        public static BankSlipInterest BankSlipInterest { get; set; }

        /// <summary>
        /// Reset to false by each LoadDefaultValues method so a due-date change never carries over
        /// into the next sale or slip.
        /// </summary>
        public static bool BankSlipDueDateChange { get; set; } = false;

        /// <summary>
        /// Boleto - BankSlipView
        /// </summary>
        public static BankSlipView BankSlipView { get; set; }

        /// <summary>
        /// Boleto - Boleto avulso apenas para salvar os itens
        /// </summary>
        public static BankSlip BankSlipLoose { get; set; }
        
        /// <summary>
        /// Independent flag; Logoff does not clear it.
        /// </summary>
        public static bool Login { get; set; }

        //Imagens
        public static List<FileView> File { get; set; } = new List<FileView>();

        //Warehous Replenishment 
        public static bool PrintReceipt { get; set; } = true;

        //Report
        public static ObservableCollection<ListViewGroupHeader> Report { get; set; }

        /// <summary>
        /// Created eagerly so report screens can read filters and ordering without a null check.
        /// </summary>
        public static FiltersView FiltersView { get; set; } = new FiltersView();

        public static OrderBy OrderBy { get; set; } = new OrderBy();

        /// <summary>
        /// The report on screen that prints and shares (set by it, cleared when it closes).
        /// </summary>
        public static Enums.ETypeReport? TypeReport { get; set; }

        //Options 

        /// <summary>
        /// Utlizado para tela de Vendas e Cobrança
        /// </summary>
        public static string EndPointCurrent { get; set; }

        /// <summary>
        /// Utlizado somente para tela de Vendas.  
        /// </summary>
        public static string EndPointCurrentParamaters { get; set; }

        /// <summary>
        /// Utlizado apenas na tela de Venda Completada
        /// </summary>
        public static string EndPointCurrentDownloadXlsx { get; set; }

        /// <summary>
        /// Clears only user, parameters, sale, products and slip view; company, dashboard, filters,
        /// files and bank-slip state survive a logoff.
        /// </summary>
        public static void Logoff()
        {
            ApplicationUser = null;
            ParametersMobile = null;
            SaleCurrent = null;
            Product = null;
            BankSlipView = null;
        }

        /// <summary>
        /// Reloads sale lookups from the local repositories and starts a fresh interest record,
        /// discarding any values from a previous sale.
        /// </summary>
        public static void LoadDefaultValuesForSale()
        {
            var repositoryProduct = new RepositoryProduct();
            // Only active products (second argument true) are offered for a sale.
            Product = repositoryProduct.GetAll("Name", true).ToObservableCollection();

            var repositoryTypeSale = new Repository<TypeSale>();
            TypeSale = repositoryTypeSale.GetAll("Name", false);

            var repositoryAccountBank = new RepositoryAccountBank();
            AccountBank = repositoryAccountBank.GetAll("Bank", false);

            BankSlipInterest = new BankSlipInterest {New = true};

            BankSlipDueDateChange = false;
        }


        /// <summary>
        /// Same as the sale defaults but leaves the product list untouched.
        /// </summary>
        public static void LoadDefaultValuesForGenerateBankSlip()
        {
            var repositoryTypeSale = new Repository<TypeSale>();
            TypeSale = repositoryTypeSale.GetAll("Name", false);

            var repositoryAccountBank = new RepositoryAccountBank();
            AccountBank = repositoryAccountBank.GetAll("Bank", false);

            BankSlipInterest = new BankSlipInterest { New = true };

            BankSlipDueDateChange = false;
        }


        /// <summary>
        /// Builds an empty sale whose payment form is the one named exactly "BOLETO"; if none
        /// matches, FormPayment stays null.
        /// </summary>
        public static void LoadDefaultValuesForGenerateBankSlipLoose()
        {
            SaleCurrent = new Sale();

            var repositoryFormPayment = new Repository<FormPayment>();
            var formPayments = repositoryFormPayment.GetAll("Name", false);
            var formPayment = formPayments.FirstOrDefault(ew => ew.Name == "BOLETO");
            SaleCurrent.FormPayment = formPayment;

            var repositoryAccountBank = new RepositoryAccountBank();
            AccountBank = repositoryAccountBank.GetAll("Bank", false);

            BankSlipInterest = new BankSlipInterest { New = true };

            BankSlipDueDateChange = false;
        }

        //Warehous Replenishment 
        public static void LoadDefaultProductsForSale(bool active = true)
        {
            var repositoryProduct = new RepositoryProduct();
            Product = repositoryProduct.GetAll("Name", active).ToObservableCollection();
        }
    }
}
