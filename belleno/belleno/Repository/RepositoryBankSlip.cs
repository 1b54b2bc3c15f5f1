/*
 * Queries bank slips together with their sale, client and bank account data, and summarizes the
 * slip status of each sale for paged listings. GetBySaleId joins BankSlip to Sale, Client and
 * AccountBank, then attaches a full AccountBank object loaded through RepositoryAccountBank. The
 * paged GetAll starts from sales whose form of payment is named 'BOLETO' and works out a status
 * for each from its slips. GetValueBankSlipMonth adds up current-month slip values in memory.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _belleno.Repository
{
    public class RepositoryBankSlip : Repository<BankSlip>
    {
        public IEnumerable<BankSlip> GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // Inner joins drop slips whose sale, client or account row is missing, and deleted
                // sales are excluded. Slips come back ordered by DueDate.
                var query = conn.Query<BankSlip>(string.Format("SELECT B.*, P.CreatedAt as CreatedAtSale, P.ValueFinalSale, C.Name AS ClientName, AC.CodeBank, AC.Bank AS BankName\r\n" +
                                                               "                                                            FROM BankSlip B\r\n" +
                                                               "                                                            INNER JOIN Sale P ON P.SaleId = B.SaleId\r\n" +
                                                               "                                                            INNER JOIN Client C ON C.ClientId = P.ClientId\r\n" +
                                                               "                                                            INNER JOIN AccountBank AC ON AC.AccountBankId = B.AccountBankId\r\n" +
                                                               "                                                            WHERE P.SaleId = '{0}'\r\n" +
                                                               "                                                            AND P.IsDeleted = 0\r\n" +
                                                               "                                                            ORDER BY B.DueDate", SaleId));
                if (query.Any())
                {
                    // RepositoryAccountBank locks Repository<AccountBank>.locker, a different
                    // object from this lock, so nesting the call here does not block.
                    var RepAccountBank = new RepositoryAccountBank();
                    // Only the first slip's account is loaded, and that one object is assigned to
                    // every slip of the sale.
                    var AccountBank = RepAccountBank.GetByIdDetail(query.FirstOrDefault().AccountBankId);
                    foreach (var item in query)
                    {
                        item.AccountBank = AccountBank;
                    }
                }


                return query;
            }
        }

        public decimal GetValueBankSlipMonth()
        {
            var atualDate = DateTime.Now;

            // Loads the whole BankSlip table and filters it in memory by CreatedAt month and year
            // against DateTime.Now, counting only Registered or ManualGenerated slips. For
            // example, this month's slips of 100 (Canceled) and 50 (Registered) give 50. This runs
            // without locker.
            var BankSlip = conn.Table<BankSlip>().ToList().Where(d => d.CreatedAt.Month == atualDate.Month
                                                        && d.CreatedAt.Year == atualDate.Year
                                                        && (d.BankSlipStatus == EBankSlipStatus.Registered || d.BankSlipStatus == EBankSlipStatus.ManualGenerated))
                                                                                .Sum(ew => ew.Value);
         
            return BankSlip;
        }

        /// <summary>
        /// Here the third parameter is a client-name search, not an ordering. Results are always
        /// ordered newest sale first, and active is ignored.
        /// </summary>
        public override IEnumerable<BankSlip> GetAll(int rowCount, int offset, string search = null, bool active = false)
        {
            // Both branches open the WHERE clause, so the query's fixed "AND P.IsDeleted = 0"
            // follows either one. The search text is bound as a parameter wrapped in %.
            var Where = search != null
                        ? " WHERE C.Name like ? AND SFF.Name = 'BOLETO'"
                        : "WHERE SFF.Name = 'BOLETO'";
            var args = search != null ? new object[] { "%" + search + "%" } : new object[0];

            lock (locker)
            {
                // LEFT JOINs keep 'BOLETO' sales that have no slip yet, with null bank columns.
                // DISTINCT and GROUP BY collapse the join's one row per slip into one row per
                // distinct set of selected columns, so a sale repeats only if those values differ.
                // LIMIT and OFFSET page over the grouped rows.
                var query = conn.Query<BankSlip>(string.Format("SELECT DISTINCT P.CreatedAt AS CreatedAtSale\r\n" +
                                                               "\t                                                    ,P.ValueFinalSale\r\n" +
                                                               "\t                                                    ,C.Name AS ClientName\r\n" +
                                                               "\t                                                    ,SF.Name AS PaymentConditionName\r\n" +
                                                               "\t                                                    ,AC.CodeBank\r\n" +
                                                               "\t                                                    ,AC.Bank AS BankName\r\n" +
                                                               "\t                                                    ,P.SaleId\r\n" +
                                                               "                                                    FROM Sale P\r\n" +
                                                               "                                                    LEFT JOIN BankSlip B ON B.SaleId = P.SaleId\r\n" +
                                                               "                                                    INNER JOIN Client C ON C.ClientId = P.ClientId\r\n" +
                                                               "                                                    INNER JOIN SalePaymentCondition SFY ON SFY.SaleId = P.SaleId\r\n" +
                                                               "                                                    INNER JOIN PaymentCondition SF ON SF.PaymentConditionId = SFY.PaymentConditionId\r\n" +
                                                               "                                                    INNER JOIN SaleFormPayment SFP ON SFP.SaleId = P.SaleId\r\n" +
                                                               "                                                    INNER JOIN FormPayment SFF ON SFF.FormPaymentId = SFP.FormPaymentId\r\n" +
                                                               "                                                    LEFT JOIN AccountBank AC ON AC.AccountBankId = B.AccountBankId\r\n" +
                                                               "                                                    {0}\r\n" +
                                                               "                                                    AND P.IsDeleted = 0\r\n" +
                                                               "                                                    GROUP BY P.CreatedAt , P.ValueFinalSale, C.Name , SF.Name, AC.CodeBank, AC.Bank,P.SaleId\r\n" +
                                                               "                                                    ORDER BY P.CreatedAt DESC\r\n" +
                                                               "                                                    LIMIT {1} OFFSET {2};", Where, rowCount, offset), args);

                // A second query per listed sale loads its slips. Any Canceled, Error or
                // ErrorUnknown slip makes the row Error, and otherwise it is Registered; slips
                // Registered, Registered, Canceled give Error. A sale with no slips keeps the
                // default status, because the grouped query does not select that column.
                foreach (var item in query)
                {
                    var queryBankSlip = conn.Query<BankSlip>(string.Format("SELECT * FROM BankSlip WHERE SaleId = '{0}' ", item.SaleId));
                    if (queryBankSlip.Any())
                    {
                        if (queryBankSlip.Where(ew => ew.BankSlipStatus == EBankSlipStatus.Canceled
                                                                        || ew.BankSlipStatus == EBankSlipStatus.Error
                                                                        || ew.BankSlipStatus == EBankSlipStatus.ErrorUnknown).Any())
                        {
                            item.BankSlipStatus = EBankSlipStatus.Error;
                        }
                        else
                        {
                            item.BankSlipStatus = EBankSlipStatus.Registered;
                        }
                    }
                }

                return query;
            }
        }

        public bool DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // A DELETE returns no rows through Query, so this returns true whether or not any
                // slip was removed.
                var query = conn.Query<BankSlip>(string.Format("DELETE FROM BankSlip WHERE SaleId = '{0}'", SaleId));
                if (query.Any())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }


    }
}
