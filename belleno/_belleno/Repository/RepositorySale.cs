/*
 * Reads, assembles and deletes sales in the local database through the shared conn, holding locker
 * for the whole of each method. A sale's child rows (items, payment conditions, form payments,
 * bank slips, fiscal invoice) live in their own tables, so GetAllPostWeb and GetByIdDetail call
 * each child repository's GetBySaleId in turn and attach the results to the Sale. Deleting follows
 * two routes: DeleteBySaleId removes a sale still marked New, together with its children, and only
 * soft-deletes any other sale, flagging it and the dashboard for sync. DeleteSyncToWeb removes a
 * given set of sales and their dependent rows outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Model.Fiscal;

namespace _belleno.Repository
{
    public class RepositorySale : Repository<Sale>
    {
        /// <summary>
        /// Deleta as informações e todos os filhos
        /// </summary>
        public bool DeleteBySaleId(Guid SaleId, bool force = false)
        {
            // The read of the sale, the choice of branch and every write happen under one lock, so
            // no other call on locker can interleave between them.
            lock (locker)
            {
                var resultSale = conn.Query<Sale>(string.Format("SELECT * FROM Sale WHERE SaleId = '{0}'", SaleId));
                var sale = resultSale.FirstOrDefault();
                RepositorySaleItem saleItemRepository = new RepositorySaleItem();
                var saleItemList = saleItemRepository.GetBySaleId(SaleId);
                // Precedence makes this (sale != null && sale.New) || force. A sale still marked
                // New, or any sale when force is true, is removed outright along with its items,
                // payment conditions, form payments and bank slips. Every other case only flags
                // the sale.
                if (sale != null && sale.New || force)
                {
                    var result = conn.Query<Sale>(string.Format("DELETE FROM Sale WHERE SaleId = '{0}'", SaleId));
                    RepositorySalePaymentCondition salePaymentConditionRepository = new RepositorySalePaymentCondition();
                    RepositorySaleFormPayment saleFormPaymentRepository = new RepositorySaleFormPayment();
                    RepositoryBankSlip bankSlipRepository = new RepositoryBankSlip();
                    saleItemRepository.DeleteBySaleId(SaleId);
                    salePaymentConditionRepository.DeleteBySaleId(SaleId);
                    saleFormPaymentRepository.DeleteBySaleId(SaleId);
                    bankSlipRepository.DeleteBySaleId(SaleId);
                }
                else
                {
                    //será sync
                    conn.Execute(string.Format("UPDATE Sale SET IsDeleted = 1, Sync = 1 WHERE SaleId = '{0}'", SaleId));

                    //pendencia de uma ss ação
                    conn.Execute("UPDATE Dashboard SET SyncPending = 1");
                    // The in-memory dashboard flag is set to match the Dashboard row just updated.
                    // The IsDeleted = 1 mark keeps the sale out of GetAll, GetByIdDetail and
                    // GetCount, which all filter on IsDeleted = 0.
                    Session.Dashboard.SyncPending = true;
                }

                // Both branches reach this line, so the method returns true whether the sale was
                // removed or only flagged.
                return true;
            }
        }

        /// <summary>
        /// Returns one page of non-deleted sales with client and form-payment names, newest first.
        /// For example, rowCount 20 and offset 40 yields rows 41 to 60.
        /// </summary>
        public IEnumerable<Sale> GetAll(int rowCount, int offset, string search = null, bool sync = true)
        {
            // The search text is bound through the two ? placeholders rather than formatted into
            // the SQL. It is wrapped in wildcards, so "ana" becomes "%ana%" and matches anywhere
            // in the client's Name or NameFantasy.
            var searched = search != null ? " AND (C.Name like ? OR C.NameFantasy like ?)" : "";
            var searchArgs = search != null ? new object[] { "%" + search + "%", "%" + search + "%" } : new object[0];
            // With sync true only rows with Sync = 1 are listed, and with false only rows with
            // Sync = 0.
            var uploaded = sync ? " P.Sync = 1" : " P.Sync = 0";
            lock (locker)
            {
                // The inner joins drop any sale with no matching Client or SaleFormPayment row. A
                // sale with two form-payment rows appears twice, once for each FormPaymentName.
                var result = conn.Query<Sale>(string.Format(@"SELECT P.*, C.Name AS ClientName, SF.Name AS FormPaymentName
                                                        FROM Sale P
                                                        INNER JOIN Client C ON C.ClientId = P.ClientId
                                                        INNER JOIN SaleFormPayment SFY ON SFY.SaleId = P.SaleId
                                                        INNER JOIN FormPayment SF ON SF.FormPaymentId = SFY.FormPaymentId
                                                        WHERE {0}
                                                        AND P.IsDeleted = 0
                                                        {1}
                                                        ORDER BY CreatedAt DESC
                                                        LIMIT {2} OFFSET {3};", uploaded, searched, rowCount, offset), searchArgs);

                return result;
            }
        }

        /// <summary>
        /// Loads every Sale row with no IsDeleted or Sync filter, so soft-deleted sales are
        /// included, each with all of its child records attached.
        /// </summary>
        public override IEnumerable<Sale> GetAllPostWeb()
        {
            lock (locker)
            {
                var result = conn.Query<Sale>("SELECT * FROM Sale  ");
                if (result.Any())
                {
                    RepositorySaleItem saleItemRepository = new RepositorySaleItem();
                    RepositorySalePaymentCondition salePaymentConditionRepository = new RepositorySalePaymentCondition();
                    RepositorySaleFormPayment saleFormPaymentRepository = new RepositorySaleFormPayment();
                    RepositoryBankSlip bankSlipRepository = new RepositoryBankSlip();
                    RepositoryFiscalInvoice fiscalRepository = new RepositoryFiscalInvoice();

                    // Each sale costs up to five further queries, one per child repository.
                    // Results are appended with AddRange, so they add to whatever the collections
                    // already hold.
                    foreach (Sale sale in result)
                    {
                        var saleItemList = saleItemRepository.GetBySaleId(sale.SaleId);
                        sale.SaleItem.AddRange(saleItemList);
                        var salePaymentConditionList = salePaymentConditionRepository.GetBySaleId(sale.SaleId);
                        // Payment conditions and bank slips are added only when present, and the
                        // fiscal invoice only when one is found. Otherwise those members stay as
                        // the query loaded them.
                        if (salePaymentConditionList.Any())
                        {
                            sale.SalePaymentCondition.AddRange(salePaymentConditionList);
                        }
                        var saleFormPaymentList = saleFormPaymentRepository.GetBySaleId(sale.SaleId);
                        sale.SaleFormPayment.AddRange(saleFormPaymentList);
                        var bankSlipList = bankSlipRepository.GetBySaleId(sale.SaleId);
                        if (bankSlipList.Any())
                        {
                            sale.BankSlip.AddRange(bankSlipList);
                        }
                        var fiscalInvoice = fiscalRepository.GetBySaleId(sale.SaleId);
                        if (fiscalInvoice != null)
                        {
                            sale.FiscalInvoice = fiscalInvoice;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Builds one fully populated sale for display. The sale must exist, must not be
        /// soft-deleted, and must have at least one SaleFormPayment row, because the result of
        /// FirstOrDefault is dereferenced without a check.
        /// </summary>
        public Sale GetByIdDetail(Guid SaleId)
        {
            lock (locker)
            {
                // The LEFT JOIN keeps sales that have no matching Salesman; FirstName and LastName
                // then come back empty.
                var result = conn.Query<Sale>(string.Format(@"SELECT P.*, SM.FirstName, SM.LastName
                                                                  FROM Sale P
                                                                  LEFT JOIN Salesman SM ON SM.ApplicationUserId = P.ApplicationUserId
                                                                  WHERE P.IsDeleted = 0
                                                                  AND SaleId = '{0}'", SaleId));
                var sale = result.FirstOrDefault();
                RepositorySaleItem saleItemRepository = new RepositorySaleItem();
                RepositorySalePaymentCondition salePaymentConditionRepository = new RepositorySalePaymentCondition();
                RepositorySaleFormPayment saleFormPaymentRepository = new RepositorySaleFormPayment();
                RepositoryBankSlip bankSlipRepository = new RepositoryBankSlip();
                RepositoryFiscalInvoice fiscalInvoiceRepository = new RepositoryFiscalInvoice();
                RepositoryClient clientRepository = new RepositoryClient();
                Repository<PaymentCondition> paymentConditionRepository = new Repository<PaymentCondition>();
                Repository<FormPayment> formPaymentRepository = new Repository<FormPayment>();
                Repository<TypeSale> typeSaleRepository = new Repository<TypeSale>();

                var saleItemList = saleItemRepository.GetBySaleIdDetail(sale.SaleId);
                sale.SaleItem.AddRange(saleItemList);

                var bankSlipList = bankSlipRepository.GetBySaleId(sale.SaleId);
                sale.BankSlip.AddRange(bankSlipList);
                // True when at least one slip is ManualGenerated, PendingRegister or Registered.
                // Slips in any other status do not count.
                sale.BankSlipGenerated = bankSlipList.Where(ew =>
                                                            ew.BankSlipStatus == EBankSlipStatus.ManualGenerated
                                                            || ew.BankSlipStatus == EBankSlipStatus.PendingRegister
                                                            || ew.BankSlipStatus == EBankSlipStatus.Registered).Any();

                var fiscalInvoice = fiscalInvoiceRepository.GetBySaleId(sale.SaleId);
                sale.FiscalInvoice = fiscalInvoice;
                // True when an invoice exists and its status is anything but
                // CancelamentoDeFiscalInvoiceHomologado. A missing invoice or a cancelled one
                // gives false.
                sale.FiscalInvoiceGenerated = fiscalInvoice != null ? (fiscalInvoice.FiscalInvoiceStatus != EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado ? true : false) : false;

                var salePaymentConditionList = salePaymentConditionRepository.GetBySaleId(sale.SaleId);
                if (salePaymentConditionList.Any())
                {
                    sale.SalePaymentCondition.AddRange(salePaymentConditionList);
                    // Only the first SalePaymentCondition row decides which PaymentCondition is
                    // attached, even when there are several.
                    sale.PaymentCondition = paymentConditionRepository.GetById(salePaymentConditionList.FirstOrDefault().PaymentConditionId);
                }

                var saleFormPaymentList = saleFormPaymentRepository.GetBySaleId(sale.SaleId);
                sale.SaleFormPayment.AddRange(saleFormPaymentList);
                // As with the payment condition, the first SaleFormPayment row picks the
                // FormPayment.
                sale.FormPayment = formPaymentRepository.GetById(saleFormPaymentList.FirstOrDefault().FormPaymentId);

                var client = clientRepository.GetById(sale.ClientId);
                sale.Client = client;

                var typeSale = typeSaleRepository.GetById(sale.TypeSaleId);
                sale.TypeSale = typeSale;
                // Company comes from the current Session rather than from the database.
                sale.Company = Session.Company;

                // SetCalculate runs last, after the items, slips, invoice, payments, client and
                // type are all attached to the sale.
                sale.SetCalculate();

                return sale;
            }
        }

        /// <summary>
        /// Counts non-deleted sales whose Sync is 1, the same rows GetAll lists with sync true
        /// apart from its joins.
        /// </summary>
        public override int GetCount(bool? Active = null)
        {
            lock (locker)
            {
                int result = conn.ExecuteScalar<int>("SELECT COUNT(0) FROM Sale WHERE Sync = 1 AND IsDeleted = 0");
                return result;
            }
        }

        /// <summary>
        /// Hard-deletes the given sales and their bank slips, fiscal invoices, receivable releases,
        /// payment conditions and form payments. An empty sequence runs no statement.
        /// </summary>
        public void DeleteSyncToWeb(IEnumerable<Sale> obj)
        {
            lock (locker)
            foreach (Sale item in obj)
            {
                // The ids are joined into a quoted IN list. For ids a and b the text is "a','b",
                // which the surrounding quotes turn into ('a','b').
                string search = string.Join("','", obj.Select(ew => ew.SaleId));
                var result = conn.Execute("DELETE FROM Sale WHERE SaleId IN ('" + search + "')");
                var resultBkItem = result = conn.Execute("DELETE FROM BankSlip WHERE SaleId IN ('" + search + "')");
                var resultFicalInvoice = result = conn.Execute("DELETE FROM FiscalInvoice WHERE SaleId IN ('" + search + "')");
                var resultAccountReceivableRelease = result = conn.Execute("DELETE FROM AccountsReceivableRelease WHERE SaleId IN ('" + search + "')");
                var resultSalePaymentCondition = result = conn.Execute("DELETE FROM SalePaymentCondition WHERE SaleId IN ('" + search + "')");
                var resultSaleFormPayment = result = conn.Execute("DELETE FROM SaleFormPayment WHERE SaleId IN ('" + search + "')");
            }
        }
    }
}
