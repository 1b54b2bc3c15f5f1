/*
 * Prepares an NF-e for the sale in the session, in the contingency issue form with status pending
 * send. Generate takes the next invoice number and builds the access key with GerarKeyAccess. It
 * then sums ICMS over the items, using the rate for each product's NCM in the client's state.
 * Problems are added to the sale's Errors list and make the method return false. On success the
 * invoice, its number and the ICMS totals are set on the sale, and the stored parameter sequence
 * is advanced.
 */
using _belleno.Common;
using _belleno.Model.Administration;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using _belleno.Service;
using System;
using System.Linq;

namespace _belleno.ManagmentFiscalInvoice
{
    public class GenerateFiscalInvoice
    {
        public bool Generate()
        {
            decimal valorICMS, valorbaseICMS, valorTotalICMS, valorTotalbaseICMS;
            valorICMS = valorbaseICMS = valorTotalICMS = valorTotalbaseICMS = 0;
            FiscalInvoice fiscalInvoice = new FiscalInvoice();
            // Errors is cleared first, so only the problems from this call remain for the caller
            // to show.
            Session.SaleCurrent.Errors.Clear();
            var fiscalInvoiceRepository = new Repository<ParametersFiscalInvoiceFlexDocs>();
            var parametersfiscalInvoiceFlexDocsService = new ServiceParametersFiscalInvoiceFlexDocs();
            int proxNumberFiscalInvoice;
            try
            {
                var parametersFiscalInvoiceFlexDocs = fiscalInvoiceRepository.GetFirst();
                // The user's own sequence takes priority over the stored parameters. Either way
                // the number used is one past it, so 120 gives 121.
                proxNumberFiscalInvoice = (Session.ApplicationUser.FiscalInvoiceSequence ?? parametersFiscalInvoiceFlexDocs.FiscalInvoiceSequence) + 1;
                var chave = GerarKeyAccess.Gerar(Session.SaleCurrent, proxNumberFiscalInvoice, parametersFiscalInvoiceFlexDocs.SecurityKey);
                // The document and operation are Entrada or Saida according to the sale type's
                // InventoryEntry flag. The destination is Interna only when the client and the
                // company share a state code.
                fiscalInvoice = new FiscalInvoice
                {
                    KeyAccess = chave.ChaveFiscalInvoice,
                    CDV = chave.CDV,
                    CNF = chave.CNF,
                    Number = proxNumberFiscalInvoice,
                    Serie = chave.Serie,
                    SaleId = Session.SaleCurrent.SaleId,
                    TypeDocumentFiscal = Session.SaleCurrent.TypeSale.InventoryEntry ? Common.Enums.EFiscalInvoiceTypeDocumentFiscal.Entrada : Common.Enums.EFiscalInvoiceTypeDocumentFiscal.Saida,
                    TypeOperation = Session.SaleCurrent.TypeSale.InventoryEntry ? Common.Enums.EFiscalInvoiceTypeOperation.Entrada : Common.Enums.EFiscalInvoiceTypeOperation.Saida,
                    FormatPrinterDANFE = Common.Enums.EFiscalInvoiceTipoImpressaDanfe.NormalRetrato,
                    LocalDestinyOperation = Session.SaleCurrent.Client.StateCode == Session.Company.StateCode
                                    ? Common.Enums.EFiscalInvoiceLocalDestinyOperation.Interna
                                    : Common.Enums.EFiscalInvoiceLocalDestinyOperation.Interestadual,
                    Sync = true,
                    CompanyId = Session.SaleCurrent.CompanyId,
                    DateContingency = DateTime.Now,
                    JustifiedContingency = "NFe EMITIDA EM CONTINGÊNCIA POR PROBLEMAS TÉCNICOS",
                    IssueForm = Common.Enums.EFiscalInvoiceTipoEmissao.ContigenciaFSDA,
                    New = true,
                    FiscalInvoiceStatus = Common.Enums.EFiscalInvoiceStatus.PendenteEnvio
                };
            }
            catch (Exception)
            {
                Session.SaleCurrent.Errors.Add($"Não foi possível gerar a chave de acesso da NF-e. Verifique UF da empresa {Session.Company.NameFantasy} e UF do cliente {Session.SaleCurrent.Client.Name}");
                return false;
            }
            var productRepository = new RepositoryTributeNCM();
            // Items with no state rate for their NCM, or whose first rate is zero, add nothing. A
            // taxed item gets its price with discount × rate / 100, rounded to cents, as ICMS and
            // the price as its base, so 200.00 at 18% gives 36.00.
            foreach (var item in Session.SaleCurrent.SaleItem)
            {
                // A product missing from the session list leaves product null, so the lookup below
                // throws and the error is reported through the catch.
                var product = Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId);
                try
                {
                    var tributeNCMState = productRepository.GetByNCMCodeState(product.NCM, (int)Session.SaleCurrent.Client.StateCode);
                    if (tributeNCMState != null && tributeNCMState.TributeNCMState.FirstOrDefault().AliquotICMS > 0)
                    {
                        valorICMS = Math.Round((item.PriceSoldWithDiscount * ((tributeNCMState.TributeNCMState.FirstOrDefault().AliquotICMS) / 100)), 2);
                        valorTotalICMS += valorICMS;
                        valorbaseICMS = Math.Round(item.PriceSoldWithDiscount, 2);
                        valorTotalbaseICMS += valorbaseICMS;
                        item.ValueICMS = valorICMS;
                        item.ValueBaseICMS = valorbaseICMS;
                        // The invoice totals are reassigned after each taxed item, so they always
                        // equal the running sums.
                        fiscalInvoice.ValueBaseICMS = valorTotalbaseICMS;
                        fiscalInvoice.ValueICMS = valorTotalICMS;                       
                    }
                }
                catch (Exception)
                {
                    Session.SaleCurrent.Errors.Add($"Não foi possível gerar a NF-e do cliente {Session.SaleCurrent.Client.Name}. Verifique se o produto { product?.Name} está parametrizado corretamente (NCM/Aliquotas/imposto por UF/ etc.)");
                    return false;
                }
            }

            // Item ICMS values are set as the loop goes, but the sale totals, invoice and number
            // are set only here, after every item has passed.
            Session.SaleCurrent.ValueTotalICMS = valorTotalICMS;
            Session.SaleCurrent.ValueTotalBaseICMS = valorTotalbaseICMS;
            Session.SaleCurrent.FiscalInvoice = fiscalInvoice;
            Session.SaleCurrent.FiscalInvoiceNumber = fiscalInvoice.Number;
            Session.SaleCurrent = Session.SaleCurrent;
            // The stored parameter sequence is moved to the number just used. The session user's
            // sequence is not changed here.
            parametersfiscalInvoiceFlexDocsService.UpdateSequencce(proxNumberFiscalInvoice);
            return true;
        }
    }

    /// <summary>
    /// Builds the NF-e access key by joining the state code, the year and month, the company
    /// document, model 55, a three-digit series, a nine-digit number, issue type 5 and the
    /// eight-digit security code. It then appends a modulo-11 check digit, and the security code
    /// and check digit are also returned as CNF and CDV.
    /// </summary>
    public static class GerarKeyAccess
    {
        public static Chave Gerar(Sale pedido, int proxNumberFiscalInvoice, string securityKey)
        {
            var chave = new Chave
            {
                cUF = Session.Company.StateCode.ToString(),
                Ano = DateTime.Now.ToString("yy"),
                Mes = DateTime.Now.ToString("MM"),
                Document = Session.Company.Document,
                Modelo = 55.ToString(),
                Serie = Session.ApplicationUser.FiscalInvoiceSerieDefault?.PadLeft(3, '0'),
                Number = proxNumberFiscalInvoice.ToString().PadLeft(9, '0'),
                TpEmis = 5.ToString(),
                CodigoSeguranca = securityKey.ToString().PadLeft(8, '0')
            };
            string chaveOuput = chave.cUF + chave.Ano + chave.Mes
                + chave.Document + chave.Modelo + chave.Serie + chave.Number
                + chave.TpEmis + chave.CodigoSeguranca;

            int total = 0;
            int resto = -1;
            int resultado = -1;
            int peso = 2;

            // Weights 2 to 9 repeat from the rightmost digit leftwards. A remainder of 0 or 1
            // gives check digit 0, otherwise the digit is 11 minus the remainder. For "1234": 4·2
            // + 3·3 + 2·4 + 1·5 = 30, and 30 % 11 = 8, so the digit is 3.
            for (int i = chaveOuput.Length - 1; i > -1; i--)
            {
                // Any non-digit character in the joined key, such as punctuation in the document,
                // makes Convert.ToInt32 throw, and Generate reports that as an access-key error.
                int algarismo = Convert.ToInt32(chaveOuput[i].ToString());
                total += algarismo * peso;
                if (peso < 9)
                {
                    peso = peso + 1;
                }
                else
                {
                    peso = 2;
                }
            }

            resto = total % 11;

            if (resto == 0 || resto == 1)
            {
                resultado = 0;
            }
            else
            {
                resultado = 11 - resto;
            }

            chaveOuput = chaveOuput + resultado.ToString();

            chave.CNF = chave.CodigoSeguranca;
            chave.CDV = resultado.ToString();
            chave.ChaveFiscalInvoice = chaveOuput;
            return chave;
        }

    }
}
