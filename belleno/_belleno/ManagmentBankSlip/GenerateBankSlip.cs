/*
 * Builds the bank payment slips (boletos) for the sale in the session, one per installment of its
 * payment condition, using the BoletoNet library. Generate turns the payment condition into
 * installment offsets and reuses due dates and our-numbers from slips the sale already has. It
 * splits the amount still owed after the down payment evenly, with the rounding remainder on the
 * last slip, then validates each boleto and copies its barcode and digitable line into a BankSlip.
 * Stored slips are replaced only after all installments pass; a failure is logged and returns
 * false.
 */
using BoletoNet;
using System;
using System.Collections.Generic;
using _belleno.Model.Financial;
using System.Linq;
using _belleno.Common;
using _belleno.Repository;
using _belleno.Model.Commercial;

namespace _belleno.ManagmentBankSlip
{

    public class GenerateBankSlip
    {
        private RepositoryBankSlip _repository = new RepositoryBankSlip();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// _parcelas holds the day or month offset of each installment, and _parcela is the 1-based
        /// number of the installment being built.
        /// </summary>
        private List<int> _parcelas = new List<int>();
        private int _parcela;
        /// <summary>
        /// _sale and _ourNumber are per-instance state, overwritten on every call to Generate.
        /// </summary>
        private Sale _sale;
        private string _ourNumber;

        /// <summary>
        /// Returns true once the sale holds the new slips. manualGenerated is only copied onto each
        /// slip. A null accountBank is replaced by the first stored bank account.
        /// </summary>
        public bool Generate(AccountBank accountBank, bool manualGenerated = false)
        {
            try
            {
                if (accountBank == null)
                {
                    RepositoryAccountBank repositoryAccountBank = new RepositoryAccountBank();
                    accountBank = repositoryAccountBank.GetFirst();
                }

                // Resetting here keeps the offsets and numbering left by an earlier call on the
                // same instance out of this one.
                _parcelas.Clear();
                _parcela = 1;
                _sale = Session.SaleCurrent;

                DateTime dueDate;
                decimal amount;
                decimal amountDivided;

                // The existing slips are copied so their due dates and our numbers can be reused
                // below; the new slips are built apart and replace them only at the end.
                var bankSlips = new List<BankSlip>();
                bankSlips.AddRange(_sale.BankSlip);
                var newBankSlips = new List<BankSlip>();

                var paymentCondition = Session.SaleCurrent.PaymentCondition;
                if (paymentCondition.TypePaymentCondition == Common.Enums.ETypePaymentCondition.IntervalDays)
                {
                    // For this type IntervalDays is a list of day offsets, and dots are read as
                    // commas, so "30.60" is treated like "30,60".
                    var interval = paymentCondition.IntervalDays.Replace(".", ",");
                    _parcelas = interval.SplitToIntList(',');
                }
                else
                {
                    // For other types IntervalDays is a count of monthly installments. "3" gives
                    // offsets of 1, 2 and 3 months, and "0" gives a single offset 0, due on the
                    // sale date.
                    if (paymentCondition.IntervalDays.ToInt() == 0)
                        _parcelas.Add(0);
                    else
                    {
                        for (int i = 0; i < paymentCondition.IntervalDays.ToInt(); i++)
                        {
                            _parcelas.Add((i + 1));
                        }
                    }
                }

                foreach (var item in _parcelas)
                {

                    // When slips existed before (with due dates changed or not), the date comes
                    // from the earlier slip of the same installment number; an installment with
                    // no earlier slip gets a new date.
                    var paymentDocumentList = bankSlips.FirstOrDefault(ew => ew.InstallmentsNumber == _parcela);
                    if (paymentDocumentList != null)
                    {
                        dueDate = paymentDocumentList.DueDate;
                        // When the sale is flagged BankSlipGeneratedShowGenerateAgain, the old
                        // our-number is dropped so that a new one is generated, but the earlier
                        // due date is kept in every case.
                        _ourNumber = _sale.BankSlipGeneratedShowGenerateAgain ? null : paymentDocumentList.OurNumber;
                    }
                    else
                    {
                        // Day offsets are added for IntervalDays and month offsets for other
                        // types, both counted from the sale's creation date.
                        dueDate = (paymentCondition.TypePaymentCondition == Common.Enums.ETypePaymentCondition.IntervalDays ? _sale.CreatedAt.AddDays(item) : _sale.CreatedAt.AddMonths(item));

                        // A Saturday moves forward two days and a Sunday one day, so both land on
                        // Monday.
                        if (dueDate.DayOfWeek == DayOfWeek.Saturday || dueDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            dueDate = dueDate.AddDays(dueDate.DayOfWeek == DayOfWeek.Saturday ? 2 : 1);
                        }

                        _ourNumber = null;
                    }

                    // The amount owed is the final sale value less the down payment (InputValue),
                    // divided by the installment count and rounded to cents.
                    amount = Math.Round((_sale.ValueFinalSaleWithDiscountAndOthersValues - _sale.InputValue) / _parcelas.Count, 2);
                    amountDivided = Math.Round(amount, 4);
                    // The last installment takes the rounding remainder so the slips sum exactly
                    // to the amount owed. For example, 100.00 over 3 gives 33.33, 33.33 and then
                    // 33.34, because 100.00 - 99.99 = 0.01 is added.
                    if (_parcelas.Count == _parcela)
                    {
                        decimal totalBankSlip = Math.Round((amountDivided * _parcelas.Count), 4);

                        decimal valueDifference = (_sale.ValueFinalSaleWithDiscountAndOthersValues - _sale.InputValue) - totalBankSlip;
                        amountDivided += valueDifference;
                    }

                    // A missing our-number is generated from the bank code and installment number.
                    // The document number is the sale's fiscal invoice number when it is positive,
                    // and a time-based one otherwise.
                    Boleto boleto = new Boleto()
                    {
                        DataVencimento = dueDate,
                        NossoNumero = string.IsNullOrEmpty(_ourNumber) ? OurNumber.Generate(accountBank.CodeBank.ToInt(), _parcela) : _ourNumber,
                        NumeroDocumento = (_sale.FiscalInvoiceNumber > 0 ? _sale.FiscalInvoiceNumber.ToString() : NumberDocument.Generate()),
                        DataDocumento = _sale.CreatedAt,
                        DataProcessamento = DateTime.Today,
                        TipoModalidade = accountBank.Modality,
                        ValorBoleto = amountDivided,
                        TotalParcela = _parcelas.Count,
                        NumeroParcela = _parcela,
                        Carteira = accountBank.TypeWallet,

                        Cedente = new Cedente()
                        {
                            CPFCNPJ = Session.Company.Document.FormatDocument(),
                            Nome = Session.Company.Name,
                            Codigo = NumberAssignor.Generate(accountBank),
                            DigitoCedente = accountBank.DvAssignor.ToInt(),
                            Convenio = accountBank.NumberAssignor.ToInt64(),
                            MostrarCNPJnoBoleto = true,
                            ContaBancaria = new ContaBancaria()
                            {
                                Agencia = accountBank.NumberAgency,
                                DigitoAgencia = accountBank.DvAgency,
                                Conta = accountBank.Account,
                                DigitoConta = accountBank.DvAccount,
                                OperacaConta = accountBank.Modality
                            },
                            Carteira = accountBank.TypeWallet
                        },
                        EspecieDocumento = new EspecieDocumento(accountBank.CodeBank.ToInt(), accountBank.Kind),
                        Sacado = new Sacado()
                        {
                            CPFCNPJ = _sale.Client.Document,
                            Nome = _sale.Client.Name,
                            Endereco = new Endereco()
                            {
                                End = _sale.Client.Street,
                                Bairro = _sale.Client.Neighborhood,
                                Cidade = _sale.Client.CityName,
                                CEP = _sale.Client.PostalCode,
                                UF = _sale.Client.StateInitials,
                            }
                        },
                        LocalPagamento = "Pague preferencialmente nas agências " + accountBank.Bank
                    };

                    // The counter advances only after this boleto has taken the current number, so
                    // the next lookup of earlier slips uses the following installment.
                    _parcela += 1;

                    BoletoBancario bb = new BoletoBancario()
                    {
                        CodeBank = Convert.ToInt16(accountBank.CodeBank),
                        Boleto = boleto
                    };

                    try
                    {
                        // The barcode, digitable line and our-number check digit copied below are
                        // read only after this validation. A failure logs its message and returns
                        // false before the sale's slips are touched.
                        bb.Boleto.Valida();
                    }
                    catch (Exception ex)
                    {
                        _repositoryLogApp.Add(ex.Message, "Sem detalhes");
                        return false;
                    }

                    var bankSlip = new BankSlip()
                    {
                        DueDate = bb.Boleto.DataVencimento,
                        DateDocument = bb.Boleto.DataDocumento,
                        Barcode = bb.Boleto.CodigoBarra.Codigo,
                        DigitableLine = bb.Boleto.CodigoBarra.LinhaDigitavel,
                        OurNumber = bb.Boleto.NossoNumero,
                        DVOurNumber = bb.Boleto.DigitoNossoNumero,
                        NumberDocument = bb.Boleto.NumeroDocumento,
                        Installments = bb.Boleto.TotalParcela,
                        InstallmentsNumber = bb.Boleto.NumeroParcela,
                        Value = bb.Boleto.ValorBoleto,
                        SaleId = _sale.SaleId,
                        AccountBankId = accountBank.AccountBankId,
                        CompanyId = _sale.CompanyId,
                        Sync = true,
                        New = true,
                        Instructions = bb.Boleto.Instrucoes.Select(ew => new BankSlipInstructions { Instruction = ew.Descricao }).ToList(),
                        ManualGenerated = manualGenerated
                    };

                    // Each slip keeps a reference to the account it was built with.
                    bankSlip.AccountBank = accountBank;
                    newBankSlips.Add(bankSlip);
                }
                // The earlier slips are deleted from storage and the sale, and the sale is written
                // back to the session, only when every installment succeeded.
                _repository.DeleteBySaleId(_sale.SaleId);
                _sale.BankSlip.Clear();
                _sale.BankSlip.AddRange(newBankSlips);
                Session.SaleCurrent = _sale;
                return true;
            }
            catch (Exception ex)
            {
                // Any other exception, for example from missing client, payment or account data,
                // is logged with the sale number and client name, and the method returns false.
                var messageError = $"Não foi possível gerar o boleto do pedido {_sale.Number} - {_sale.Client.Name}. Verifique o cadastro do cliente é necessário preencher todos os dados, verifique a condição de pagamento escolhida e a conta bancária. {ex.Message}";
                _repositoryLogApp.Add(messageError, "Sem detalhes");
                return false;
            }
        }
    }
}
