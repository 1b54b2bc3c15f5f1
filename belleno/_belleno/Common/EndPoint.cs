/*
 * Builds the absolute service addresses the application calls, as public static strings in one
 * static class. Two base hosts are resolved first, from environment variables or from a production
 * or development default chosen by Session.Production. Every route field below is formed by
 * joining the Api base with a versioned path. All fields are set once, in the order they appear,
 * when the class is first touched.
 */
namespace _belleno.Common
{
    /// <summary>
    /// Static field initializers run top to bottom on first access, so Api and Out must stay above
    /// every field that reads them. If a route moved above Api, it would read a null Api, and the
    /// join would give just the path with no host.
    /// </summary>
    public static class EndPoint
    {
 #region Main

        /// <summary>
        /// The BELLENO_API variable wins when it is set. Otherwise Session.Production picks the
        /// production host when true and the development host when false. The value is read once,
        /// at type initialization, so changing the variable or assigning Api later does not rebuild
        /// any route below: they keep the text they got when first built.
        /// </summary>
        public static string Api = System.Environment.GetEnvironmentVariable("BELLENO_API") ?? (Session.Production
                                 ? "https://api-prd.salesbackend.example"
                                 : "https://api-dev.salesbackend.example");

        /// <summary>
        /// This is resolved the same way as Api, from BELLENO_OUT, then Session.Production. No
        /// route in this class is built from Out, so it is a separate base for callers that read it
        /// directly. In the development default it carries an extra path segment after the host.
        /// </summary>
        public static string Out = System.Environment.GetEnvironmentVariable("BELLENO_OUT") ?? (Session.Production
                                 ? "https://out.salesbackend.example"
                                 : "https://out-dev.salesbackend.example/tmp");

#endregion
 #region // -- Login Application

        /// <summary>
        /// Each route is plain concatenation with no separator check. A base given through the
        /// environment with a trailing slash therefore yields a doubled slash, for example base
        /// ending in "/" plus "/authentication/v6/login".
        /// </summary>
        public static string Login                      = Api + "/authentication/v6/login";
        public static string RememberPassord            = Api + "/authentication/v6/remember-password";

        /// <summary>
        /// The authentication routes mostly sit at v6. The update-password route below stays at v5,
        /// so a version bump here has to be made field by field.
        /// </summary>
        public static string LoginGuest                 = Api + "/authentication/v6/login-guest";
        /// <summary>
        /// This is the bare authentication path with no action segment. Callers that use it supply
        /// the rest of the address or the HTTP method themselves.
        /// </summary>
        public static string ApplicationUser            = Api + "/authentication/v6";
        public static string ApplicationUserUpdatePassword = Api + "/authentication/v5/update-password-mobile";
        public static string ApplicationUserGetToken    = Api + "/authentication/v6/get-token";
        public static string ApplicationUserLastLogin   = Api + "/authentication/v6/update-last-login";

        /// <summary>
        /// The postal-code, CNPJ and JSON-log routes take no action suffix. Any lookup key is added
        /// by the caller.
        /// </summary>
        public static string GetPostalCode              = Api + "/postal-code/v3";
        public static string GetCNPJ                    = Api + "/cnpj/v1";
        public static string PostLogJson                = Api + "/log-json/v1";

#endregion
 #region // -- Cadastro

        /// <summary>
        /// The registration routes are bare resource paths, each with its own version number.
        /// Changing one resource's version does not affect its neighbours.
        /// </summary>
        public static string TypeUnit                   = Api + "/type-unit/v3";
        public static string FormPayment                = Api + "/form-payment/v2";
        public static string Bank                       = Api + "/bank/v2";
        public static string BankSlipSendMailBySaleId   = Api + "/bank-slip/v3/send-mail-by-sale-id";
        public static string ParametersFiscalInvoiceFlexDocs = Api + "/parameters-fiscal-invoice-flex-docs/v2";
        public static string PaymentCondition           = Api + "/payment-condition/v2";
        public static string Brand                      = Api + "/brand/v2";
        public static string Log                        = Api + "/log/v1";

        public static string Category                   = Api + "/category/v2";

        /// <summary>
        /// The product, stock and stock-report fields use different versions, so they can point at
        /// different service versions. The detail report is on v2 while the balance report is on
        /// v5.
        /// </summary>
        public static string Product                    = Api + "/product/v5";
        public static string Stock                      = Api + "/stock/v5";
        public static string StockBalance               = Api + "/stock/v5/balance/report";
        public static string StockDetailProduct         = Api + "/stock/v2/report-detail";

        public static string AccountBank                = Api + "/account-bank/v2";
        public static string AccountBankOwnerBankSlip   = Api + "/account-bank-owner-bank-slip/v2";
        public static string Client                     = Api + "/client/v6";
        /// <summary>
        /// Each report has a view route and a separate download route. Both are built from the same
        /// client v6 prefix, so a version change must be made on both fields.
        /// </summary>
        public static string ClientReport               = Api + "/client/v6/report-clients";
        public static string ClientReportDownload       = Api + "/client/v6/report-clients-download";
        public static string TypeExpense                = Api + "/type-expense/v3";
        public static string PlansSignature             = Api + "/plans-signature/v2";
        public static string CouponDiscount             = Api + "/coupon-discount/v2";
        public static string Expense                    = Api + "/expense/v5";
        public static string TopExpense                 = Api + "/expense/v2/report-expense";

        public static string Accountant                 = Api + "/accountant/v3";

        /// <summary>
        /// This route ends with a slash, unlike its neighbours. A caller that appends an identifier
        /// gets one separator only if that identifier has no leading slash.
        /// </summary>
        public static string Company                    = Api + "/company/v3/";
        public static string TributeNCM                 = Api + "/tribute-ncm/v2";
        public static string TributeNCMState            = Api + "/tribute-ncm-state/v2";

#endregion
 #region // -- SALE

        /// <summary>
        /// Sale is the main sale resource at v7. Several fields further down resolve to this exact
        /// same text but are separate fields, so editing one does not change the others.
        /// </summary>
        public static string Sale = Api + "/sale/v7";
        /// <summary>
        /// Salesman is grouped with sales but lives under the authentication v6 path, not under the
        /// sale path.
        /// </summary>
        public static string Salesman                               = Api + "/authentication/v6/salesman";
        public static string InvoiceResumeMonthLastTwoYears         = Api + "/sale/v1/invoice-resume-month-last-two-years";
        public static string InvoiceResumeMonth                     = Api + "/sale/v1/invoice-resume-month";
        public static string SalePaymentCondition                   = Api + "/sale-payment-condition/v1";
        public static string SaleFormPayment                        = Api + "/sale-form-payment/v1";
        /// <summary>
        /// Both send-mail routes end with a slash so that a sale identifier can be appended
        /// directly. One is on v7 and the not-sync variant is on v1.
        /// </summary>
        public static string SaleSendMail                           = Api + "/sale/v7/send-mail/";
        public static string SaleSendMailNotSync1                   = Api + "/sale/v1/send-mail-not-sync/";
        public static string SaleReportFright                       = Api + "/sale/v2/send-report-freight";
        public static string SaleTopClient                          = Api + "/sale/v2/report-top-clients";
        public static string SaleTopProduct                         = Api + "/sale/v3/report-top-products";
        public static string SaleTopProductNotSale                  = Api + "/sale/v2/report-products-not-sale";
        /// <summary>
        /// The commission routes share the v7 sale prefix and differ only in their final segment.
        /// The salesman variants add sending by mail and drilling into the detail of each sale.
        /// </summary>
        public static string SaleCommission                         = Api + "/sale/v7/report-commission";
        public static string SaleCommissionSale                     = Api + "/sale/v7/report-commission-salesman";
        public static string SaleCommissionSaleSendMailToSalmesman  = Api + "/sale/v7/report-commission-salesman-send-mail-to-salesman";
        public static string SaleCommissionSaleDetail               = Api + "/sale/v7/report-commission-salesman-sale-detail";
        public static string ProductReport                          = Api + "/product/v5/report-products";
        public static string ProductReportDownload                  = Api + "/product/v5/report-products-download";
        public static string SaleTopClientNotSale                   = Api + "/sale/v2/report-clients-not-sale";
        public static string SaleTopFormPayment                     = Api + "/sale/v1/report-form-payment";
        public static string SaleTopPaymentCondiction               = Api + "/sale/v1/report-payment-condiction";
        public static string SaleFreight                            = Api + "/sale/v6/report-products-freight";
        public static string SaleProfitMargin                       = Api + "/sale/v7/report-profit-margin";
        public static string SaleProfitMarginDetail                 = Api + "/sale/v7/report-profit-margin-detail";
        /// <summary>
        /// SaleInvoice resolves to the same text as SaleProfitMargin. Its download route, however,
        /// is on v5, so the view and download addresses use different versions.
        /// </summary>
        public static string SaleInvoice                            = Api + "/sale/v7/report-profit-margin";
        public static string SaleInvoiceDownload                    = Api + "/sale/v5/report-profit-margin-download";
        public static string TypeSale                               = Api + "/type-sale/v3";
        public static string BankSlip                               = Api + "/bank-slip/v3";
        public static string BankSlipDefaultInstructions            = Api + "/bank-slip-default-instructions/v2";
        public static string BankSlipDefaultInterestFineDiscount    = Api + "/bank-slip-default-interest-fine-discount/v2";
        public static string BankSlipDefaultPaymentNotification     = Api + "/bank-slip-default-payment-notification/v2";
        /// <summary>
        /// The cancel, report, balance, transfer and receipt routes all extend the bank-slip v3
        /// prefix that BankSlip itself uses.
        /// </summary>
        public static string BankSlipCancel                         = Api + "/bank-slip/v3/cancel-by-id";
        public static string BankSlipReport                         = Api + "/bank-slip/v3/report-bank-slip";
        public static string BalanceBankSlip                        = Api + "/bank-slip/v3/balance-bank-slip";
        public static string BalanceBankSlipDetailsToTransfer       = Api + "/bank-slip/v3/balance-bank-slip-details-to-transfer";
        public static string BalanceBankSlipDetailsToTransferById   = Api + "/bank-slip/v3/balance-bank-slip-details-to-transfer-by-id";
        public static string BalanceBankSlipGetReceipt              = Api + "/bank-slip/v3/generate-resume-transfer-to-owner";
        public static string BalanceBankSlipRequest                 = Api + "/bank-slip/v3/transfer-balance-bank-slip";
        /// <summary>
        /// The fiscal-invoice routes mix v3 and v5. Sending by sale id and sending to the
        /// accountant are on v5, while the bulk send, mail, cancel, unuse and report routes are on
        /// v3.
        /// </summary>
        public static string FiscalInvoiceReport                    = Api + "/fiscal-invoice/v3/report";
        public static string FiscalInvoiceSendAllBySaleId           = Api + "/fiscal-invoice/v3/send-all-by-sales-id";
        public static string FiscalInvoiceSendBySaleId              = Api + "/fiscal-invoice/v5/send-by-sale-id";
        public static string FiscalInvoiceSendMailBySaleId          = Api + "/fiscal-invoice/v3/send-mail-by-sale-id";
        public static string FiscalInvoiceCancel                    = Api + "/fiscal-invoice/v3/cancel-by-id";
        public static string FiscalInvoiceUnuse                     = Api + "/fiscal-invoice/v3/unuse";
        public static string FiscalInvoiceSendAccountant            = Api + "/fiscal-invoice/v5/send-to-accountant";

        #endregion
 #region // -- Online
        /// <summary>
        /// The online group covers the dashboard and accounts-receivable routes, many with a "bo"
        /// segment. The list-detail and release routes nest under the list path, for example list,
        /// then list/detail, then list/detail/release.
        /// </summary>
        public static string DashboardOnline                        = Api + "/dashboard/v4/app";
        public static string AccountsReceivable                     = Api + "/accounts-receivable/v2";
        public static string AccountsReceivableDashboard            = Api + "/accounts-receivable/v2/dashboard";
        public static string AccountsReceivableDashboardFuture      = Api + "/accounts-receivable/v2/dashboard-future";
        public static string AccountsReceivableListRelease          = Api + "/accounts-receivable/v2/bo/list-release";
        public static string AccountsReceivableList                 = Api + "/accounts-receivable/v2/list";
        public static string AccountsReceivableListDetail           = Api + "/accounts-receivable/v2/list/detail";
        public static string AccountsReceivableListReleaseDetail    = Api + "/accounts-receivable/v2/list/detail/release";
        public static string AccountsReceivableRelease              = Api + "/accounts-receivable/v2/release";
        /// <summary>
        /// SaleHistory and SaleAddOnline resolve to the same v7 "bo" path. SaleAddOffline and
        /// SaleAddOnlinePDF resolve to the same text as Sale. The separate names let each call site
        /// be repointed on its own.
        /// </summary>
        public static string SaleHistoryDetail                      = Api + "/sale/v7/bo/detail";
        public static string SaleHistory                            = Api + "/sale/v7/bo";
        public static string SaleAddOnline                          = Api + "/sale/v7/bo";
        public static string SaleAddOffline                         = Api + "/sale/v7";
        public static string SaleAddOnlinePDF                       = Api + "/sale/v7";
        /// <summary>
        /// FiscalInvoice, its files, its detail and the sequence update are all on the v5
        /// fiscal-invoice prefix. The offline fiscal-invoice routes above are mostly on v3.
        /// </summary>
        public static string FiscalInvoice                          = Api + "/fiscal-invoice/v5/bo";
        public static string FiscalInvoiceFiles                     = Api + "/fiscal-invoice/v5/get-files-by-saleid";
        public static string FiscalInvoiceDetail                    = Api + "/fiscal-invoice/v5/bo/detail";
        public static string FiscalInvoiceUpdateSequence            = Api + "/fiscal-invoice/v5/bo/update-sequence";
        public static string NFSe                                   = Api + "/nfs-e/v2";
        public static string ProductOnline                          = Api + "/product/v5/bo";
        public static string ClientOnline                           = Api + "/client/v6/bo";
        /// <summary>
        /// CompanyOnline is on v5 while Company is on v3 with a trailing slash. The NCM online
        /// routes move to v3 from the v2 ones in the registration group.
        /// </summary>
        public static string CompanyOnline                          = Api + "/company/v5";
        public static string TributeNCMOnline                       = Api + "/tribute-ncm/v3";
        public static string TributeNCMOStateOnline                 = Api + "/tribute-ncm-state/v3";
        /// <summary>
        /// BankSlipOnline, ExpenseOnline and AccountantOnline hold the same text as BankSlip,
        /// Expense and Accountant above.
        /// </summary>
        public static string BankSlipOnline                         = Api + "/bank-slip/v3";
        public static string ExpenseOnline                          = Api + "/expense/v5";
        public static string AccountantOnline                       = Api + "/accountant/v3";
        /// <summary>
        /// The PIX-key and scheduled routes are bare v2 resource paths with no action segment, so
        /// the caller supplies any identifier or query.
        /// </summary>
        public static string KeyPIX                                 = Api + "/key-pix/v2";
        public static string Scheduled                              = Api + "/scheduled/v2";

#endregion
    }
}
