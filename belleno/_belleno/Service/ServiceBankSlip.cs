/*
 * Generates the bank slips for the current sale, fills in interest, fine, discount and
 * notification defaults, and then saves the slips locally. Generate takes the first account bank
 * from Session or, when Session has none, from the account API, and passes it to GenerateBankSlip.
 * When the session asks for defaults, they come from three APIs while mobile data is on and from
 * local repositories otherwise. The defaults are copied into Session.BankSlipInterest and onto
 * every slip of Session.SaleCurrent. The slips are then stored and marked pending for sync, and
 * the dashboard's monthly slip total is recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;

namespace _belleno.Service
{
    public class ServiceBankSlip
    {
        private _belleno.Repository.RepositoryBankSlip _repositoryBankSlip = new _belleno.Repository.RepositoryBankSlip();
        private _belleno.Repository.Repository<Model.Financial.BankSlipDefaultInterestFineDiscount> _repositoryBankSlipDefaultInterestFineDiscount = new _belleno.Repository.Repository<Model.Financial.BankSlipDefaultInterestFineDiscount>();
        private _belleno.Repository.Repository<BankSlipDefaultInstructions> _repositoryBankSlipDefaultInstructions = new _belleno.Repository.Repository<Model.Financial.BankSlipDefaultInstructions>();
        private _belleno.Repository.Repository<BankSlipDefaultPaymentNotification> _repositoryBankSlipDefaultPaymentNotification = new _belleno.Repository.Repository<Model.Financial.BankSlipDefaultPaymentNotification>();

        private _belleno.ManagmentBankSlip.GenerateBankSlip _generateBankSlip = new _belleno.ManagmentBankSlip.GenerateBankSlip();
        private int? _bankSlipSequence;
        /// <summary>
        /// Returns true only when GenerateBankSlip reports success; manualGenerated is passed
        /// straight through to it.
        /// </summary>
        public async Task<bool> Generate(bool manualGenerated = false)
        {
            // Starts as an empty instance so that a later fetch or read yielding null is caught by
            // the null check before the notification settings are copied.
            var defaultRules = new BankSlipDefaultPaymentNotification();
            var accountBank = new AccountBank();
            if (Session.AccountBank == null)
            {
                // The account API call runs on a pool thread and this method waits for it
                // synchronously. The result is the first account, or null when the list is empty.
                Task.Run(async () =>
                {
                    var service = new ServiceAccountBankApi();
                    var response = await service.Get();
                    accountBank = response.FirstOrDefault();
                }).Wait();
            }
            else
                accountBank = Session.AccountBank.FirstOrDefault();

            if (_generateBankSlip.Generate(accountBank, manualGenerated))
            {
                // Defaults are loaded only while this session flag is set. The flag is cleared
                // below, so later calls reuse the values already held in BankSlipInterest.
                if (Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount)
                {
                    var defaultInterestFineDiscount = new BankSlipDefaultInterestFineDiscount();
                    var bankSlipDefaultInstructions = new List<BankSlipDefaultInstructions>();
                    // With mobile data on, the three default sets are fetched one after another
                    // inside a single blocking wait. Otherwise they are read from the local
                    // repositories.
                    if (Session.Dashboard.MobileDataOn)
                    {
                        Task.Run(async () =>
                        {
                            var service = new ServiceBankSlipDefaultInterestFineDiscountApi();
                            defaultInterestFineDiscount = await service.Get();

                            var serviceBankSlipDefaultInstructionsApi = new ServiceBankSlipDefaultInstructionsApi();
                            bankSlipDefaultInstructions = await serviceBankSlipDefaultInstructionsApi.Get();

                            var serviceBankSlipDefaultPaymentNotificationApi = new ServiceBankSlipDefaultPaymentNotificationApi();
                            var response = await serviceBankSlipDefaultPaymentNotificationApi.Get();
                            defaultRules = response;
                        }).Wait();
                    }
                    else
                    {
                        defaultInterestFineDiscount = _repositoryBankSlipDefaultInterestFineDiscount.GetFirst();
                        bankSlipDefaultInstructions = _repositoryBankSlipDefaultInstructions.GetAll().ToList();
                        defaultRules = _repositoryBankSlipDefaultPaymentNotification.GetFirst();
                        // When no local interest defaults exist, a new record with its default
                        // values is saved, so later offline calls find one, and that record is
                        // used now.
                        if (defaultInterestFineDiscount == null)
                        {
                            defaultInterestFineDiscount = new BankSlipDefaultInterestFineDiscount();
                            _repositoryBankSlipDefaultInterestFineDiscount.Add(defaultInterestFineDiscount);
                        }

                    }
                    // Instructions are attached to the sale, while interest values go into the
                    // session so the loop further down copies them onto each slip.
                    Session.SaleCurrent.BankSlipDefaultInstructions = bankSlipDefaultInstructions;
                    Session.BankSlipInterest.PercentInterest = defaultInterestFineDiscount.PercentInterest;
                    Session.BankSlipInterest.PercentMonth = defaultInterestFineDiscount.PercentMonth;
                    Session.BankSlipInterest.PercentDiscount = defaultInterestFineDiscount.PercentDiscount;
                    Session.BankSlipInterest.DaysToProtest = defaultInterestFineDiscount.DaysToProtest;
                    Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount = false;

                    // Notification settings are copied onto every slip only when defaults were
                    // loaded and a rule set is present.
                    if (defaultRules != null)
                        Session.SaleCurrent.BankSlip.ForEach(ew =>
                        {
                            ew.SendMailPaymentThanks = defaultRules.SendMailPaymentThanks;
                            ew.SendMailBeforeDueDate = defaultRules.SendMailBeforeDueDate;
                            ew.SendMailBeforeDueDateDays = defaultRules.SendMailBeforeDueDateDays;
                            ew.SendMailFirstAfterDueDate = defaultRules.SendMailFirstAfterDueDate;
                            ew.SendMailFirstAfterDueDateDays = defaultRules.SendMailFirstAfterDueDateDays;
                            ew.SendMailSecondAfterDueDate = defaultRules.SendMailSecondAfterDueDate;
                            ew.SendMailSecondAfterDueDateDays = defaultRules.SendMailSecondAfterDueDateDays;
                            ew.SendSMSBeforeDueDate = defaultRules.SendSMSBeforeDueDate;
                            ew.SendSMSBeforeDueDateDays = defaultRules.SendSMSBeforeDueDateDays;
                            ew.SendSMSFirstAfterDueDate = defaultRules.SendSMSFirstAfterDueDate;
                            ew.SendSMSFirstAfterDueDateDays = defaultRules.SendSMSFirstAfterDueDateDays;
                            ew.SendSMSSecondAfterDueDate = defaultRules.SendSMSSecondAfterDueDate;
                            ew.SendSMSSecondAfterDueDateDays = defaultRules.SendSMSSecondAfterDueDateDays;
                            ew.SendMailTodayDueDate = defaultRules.SendMailTodayDueDate;
                            ew.SendSMSTodayDueDate = defaultRules.SendSMSTodayDueDate;
                            ew.SendSMSPaymentThanks = defaultRules.SendSMSPaymentThanks;
                        });

                }
                // Runs on every successful generation, not only when defaults were loaded, so each
                // slip takes the interest, instruction and first due date currently held in the
                // session.
                Session.SaleCurrent.BankSlip.ForEach(ew =>
                {
                    ew.PercentInterest = Session.BankSlipInterest.PercentInterest;
                    ew.PercentMonth = Session.BankSlipInterest.PercentMonth;
                    ew.DaysToProtest = Session.BankSlipInterest.DaysToProtest;
                    ew.PercentDiscount = Session.BankSlipInterest.PercentDiscount;
                    ew.Instruction = Session.BankSlipInterest.Instruction;
                    ew.DueDateFirst = Session.BankSlipInterest.DueDateFirst;
                });

                // The slips are stored before the pending-sync update and the monthly total are
                // taken from the repository, so both include the new slips.
                _repositoryBankSlip.Add(Session.SaleCurrent.BankSlip);
                _repositoryBankSlip.UpdateSyncToWebPendingStill();
                Session.SaleCurrent.BankSlipGenerated = true;

                Session.Dashboard.ValueBankSlipMonth = _repositoryBankSlip.GetValueBankSlipMonth();

                return true;
            }
            else if (_bankSlipSequence != null)
                Session.ApplicationUser.BankSlipSequence = (int)_bankSlipSequence;

            return false;
        }
    }
}
