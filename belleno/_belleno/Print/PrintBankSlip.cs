/*
 * Renders the bank slips of a sale as tall bitmaps and then either sends them to a Bluetooth
 * printer or saves them as a PDF into the session's file list. Each slip image holds three parts:
 * a payer stub, the main compensation form with barcode and instructions, and a delivery receipt.
 * The sale comes from the caller or from Session.SaleCurrent. The payer's data comes from that
 * sale, and the beneficiary's company data comes from Session.Company. Any exception while
 * building or printing is caught. It is logged, and the current sale's printing flag is reset.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.ManagmentBankSlip;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.Print
{
    /// <summary>
    /// Stateless helper; all inputs come from the sale argument, the static Session and
    /// repositories created on demand.
    /// </summary>
    public static class PrintBankSlip
    {
        #region Métodos Públicos
        /// <summary>
        /// Builds one image per selected slip. A given installmentsNumber restricts output to that
        /// installment. With generateImageOnly set, the result goes to Session.File as a PDF
        /// instead of being printed, and no error dialog is shown.
        /// </summary>
        public static async Task Print(Sale sale = null, bool generateImageOnly = false, int? installmentsNumber = null)
        {
            // A null sale argument means the sale currently held in the session.
            var _sale = sale == null ? Session.SaleCurrent : sale;
            var bankSlips = new List<BankSlip> { };

            if (installmentsNumber != null)
            {
                // If no slip has that installment number, FirstOrDefault adds null. The first
                // member access in the drawing loop then throws, and the outer catch handles it.
                bankSlips.Add(_sale.BankSlip.FirstOrDefault(ew => ew.InstallmentsNumber == installmentsNumber));
            }
            else
            {
                bankSlips.AddRange(_sale.BankSlip);
            }

            var bankSlipDefaultInstructions = new List<BankSlipDefaultInstructions> { };

            // Instructions stored on the sale take precedence; the repository's full set is used
            // only when the sale has none or an empty list.
            if (_sale.BankSlipDefaultInstructions != null && _sale.BankSlipDefaultInstructions.Any())
            {
                bankSlipDefaultInstructions.AddRange(_sale.BankSlipDefaultInstructions);
            }
            else
            {
                var repositoryBankSlipDefaultInstructions = new Repository<BankSlipDefaultInstructions>();
                bankSlipDefaultInstructions.AddRange(repositoryBankSlipDefaultInstructions.GetAll());
            }

            try
            {
                var loadEmbeddedResource = new LoadEmbeddedResource();

                // Bitmap size in pixels: 576 wide, to match the printer width, and 2800 tall, so
                // the landscape form fits along the length.
                var height = 2800;
                var largura = 576;

                var paintText18 = new SKPaint { TextSize = 17.0f, Color = SKColors.Black };
                var paintText17 = new SKPaint { TextSize = 17.0f, Color = SKColors.Black };
                var paintText18Bold = new SKPaint { TextSize = 18.0f, Color = SKColors.Black };
                var paintText16 = new SKPaint { TextSize = 16.0f, Color = SKColors.Black };
                var paintText33 = new SKPaint { TextSize = 33.0f, Color = SKColors.Black };
                var paintWhite = new SKPaint { Color = SKColors.White };
                var paintBlack = new SKPaint { Color = SKColors.Black };
                // Dashed stroke (7 on, 7 off) used for the tear-off lines between sections.
                var paintStrokCut = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
                };


                var intevalDays = _sale.PaymentCondition.IntervalDays.SplitToIntList(',');

                var listBulletImage = new List<SKBitmap> { };

                foreach (var bankSlip in bankSlips)
                {
                    // Built inside the loop, so each slip reads the session company at the time it
                    // is drawn.
                    var companyName = Session.Company.NameFantasy + " " + Session.Company.DocumentFormatted;

                    // Rgb565 has no alpha channel, so the bitmap is filled with opaque white below
                    // before anything is drawn.
                    var bitMap = new SKBitmap(largura, height, SKColorType.Rgb565, SKAlphaType.Unknown);

                    var canvas = new SKCanvas(bitMap);


                    canvas.DrawColor(SKColors.White, SKBlendMode.Src);

                    // Rotating 90 degrees about (288, 288) turns the canvas so that canvas x runs
                    // down the bitmap's length and canvas y runs across its width. A point (x, y)
                    // lands at bitmap column 576 - y, row x; for example, text at (15, 30) lands
                    // at column 546, row 15. All coordinates up to the next rotation are in this
                    // landscape frame.
                    canvas.RotateDegrees(90, largura / 2, largura / 2);

                    // The ITF barcode is drawn first, so the form's lines drawn afterwards sit on
                    // top of it. A null barcode is encoded from an empty string.
                    canvas.DrawBitmap(GenerateBarcode.GenerateITF25(bankSlip.Barcode ?? ""), 805, 468, paintWhite);

                    paintBlack.StrokeWidth = 1;
                    // Border lines of the payer stub, which occupies canvas x from 0 to 620.
                    canvas.DrawLine(0, 0, 0, 575, paintBlack);
                    canvas.DrawLine(0, 1, 620, 1, paintBlack);
                    canvas.DrawLine(0, 620, 0, 620, paintBlack);
                    
                    
                    canvas.DrawLine(0, 576, 620, 576, paintBlack);

                    canvas.DrawText("RECIBO AO PAGADOR", 15, 30, paintText18);

                    canvas.DrawText("BENEFICIÁRIO", 15, 125, paintText17);

                    canvas.DrawText(companyName ?? "", 15, 150, paintText17);

                    canvas.DrawText(Session.Company.StreetDetail ?? "", 15, 170, paintText16);

                    canvas.DrawText(Session.Company.PostalCodeFormatted + " " + Session.Company.CityStateDetail, 15, 190, paintText16);

                    canvas.DrawText("AGÊNCIA / CODIGO BENEFICÍARIO", 15, 235, paintText18);

                    canvas.DrawText(bankSlip.AccountBank.NumberAgency + " / " + bankSlip.AccountBank.NumberAssignor, 15, 260, paintText16);

                    canvas.DrawText("DATA DOC.", 400, 235, paintText18);

                    canvas.DrawText(bankSlip.DateDocument.FormatDatePtBR() ?? "", 400, 260, paintText16);

                    canvas.DrawText("NOSSO NUMERO", 15, 315, paintText18);

                    canvas.DrawText(bankSlip.OurNumberWithDV ?? "", 15, 340, paintText16);

                    canvas.DrawText("NUMERO DO DOC.", 400, 315, paintText18);

                    canvas.DrawText(bankSlip.NumberDocument ?? "", 400, 340, paintText16);

                    canvas.DrawText("PAGADOR", 15, 395, paintText18);

                    canvas.DrawText(_sale.Client.Name.ToUpper() ?? "", 15, 420, paintText16);

                    canvas.DrawText(_sale.Client.DocumentFormatted ?? "", 15, 445, paintText16);

                    canvas.DrawText(_sale.Client.StreetFiscal.ToUpper() ?? "", 15, 470, paintText16);

                    canvas.DrawText(_sale.Client.PostalCodeFormatted + " " + _sale.Client.CityStateFiscal.ToUpper(), 15, 495, paintText16);

                    canvas.DrawText("VALOR DOCUMENTO", 15, 525, paintText17);

                    canvas.DrawText(bankSlip.Value.FormatBRLNoSign() ?? "", 15, 550, paintText16);

                    canvas.DrawText("VENCIMENTO", 400, 525, paintText17);

                    canvas.DrawText(bankSlip.DueDateDetailPrint ?? "", 400, 550, paintText16);

                    // Right edge of the stub at 620, dashed cut line at 720, and left edge of the
                    // compensation form at 820.
                    canvas.DrawLine(620, 0, 620, 575, paintBlack);
                    canvas.DrawLine(720, 0, 720, 575, paintStrokCut);
                    canvas.DrawLine(820, 0, 820, 575, paintBlack);

                    // Short vertical separators that split the two field rows between y 130 and
                    // 210 into cells.
                    canvas.DrawLine(995, 170, 995, 210, paintBlack);
                    canvas.DrawLine(1040, 130, 1040, 170, paintBlack);
                    canvas.DrawLine(1295, 130, 1295, 170, paintBlack);
                    canvas.DrawLine(1445, 130, 1445, 170, paintBlack);
                    canvas.DrawLine(1545, 130, 1545, 170, paintBlack);

                    canvas.DrawLine(1095, 170, 1095, 210, paintBlack);
                    canvas.DrawLine(1245, 170, 1245, 210, paintBlack);
                    canvas.DrawLine(1395, 170, 1395, 210, paintBlack);
                    canvas.DrawLine(1545, 170, 1545, 210, paintBlack);

                    // Vertical divider at x 1750 that separates the right-hand value column from
                    // the instructions area, from y 50 down to 410.
                    canvas.DrawLine(1750, 50, 1750, 410, paintBlack);

                    // Horizontal rules of the compensation form spanning x 820 to 2100; they
                    // define the rows that the labels below are positioned in.
                    canvas.DrawLine(820, 1, 2100, 1, paintBlack);
                    canvas.DrawLine(820, 50, 2100, 50, paintBlack);
                    canvas.DrawLine(820, 605, 2100, 605, paintBlack);
                    canvas.DrawLine(820, 90, 2100, 90, paintBlack);
                    canvas.DrawLine(820, 130, 2100, 130, paintBlack);
                    canvas.DrawLine(820, 170, 2100, 170, paintBlack);
                    canvas.DrawLine(820, 210, 2100, 210, paintBlack);

                    canvas.DrawLine(820, 410, 2100, 410, paintBlack);

                    canvas.DrawLine(820, 460, 2100, 460, paintBlack);

                    canvas.DrawLine(820, 576, 2100, 576, paintBlack);

                    // Row lines of the right-hand column boxes for deductions, additions and
                    // charged value.
                    canvas.DrawLine(1750, 250, 2100, 250, paintBlack);
                    canvas.DrawLine(1750, 290, 2100, 290, paintBlack);
                    canvas.DrawLine(1750, 330, 2100, 330, paintBlack);
                    canvas.DrawLine(1750, 370, 2100, 370, paintBlack);

                    // The bank code is converted to an integer and cast to EBanco to pick the
                    // embedded logo image.
                    var logo = loadEmbeddedResource.LoadImage((EBanco)bankSlip.AccountBank.CodeBank.ToInt());

                    // Logo failures are swallowed, so a bank without a loadable logo still gets
                    // its slip, just with blank logo areas.
                    try
                    {
                        // The same logo is drawn at 200x60 in the stub and at 155x40 in the form
                        // header.
                        var resizeLogoSmall = logo.Resize(new SKImageInfo(200, 60), SKFilterQuality.High);
                        canvas.DrawBitmap(resizeLogoSmall, 10, 45, paintWhite);

                        var resizeLogoBig = logo.Resize(new SKImageInfo(155, 40), SKFilterQuality.High);
                        canvas.DrawBitmap(resizeLogoBig, 850, 5, paintWhite);
                    }
                    catch (Exception)
                    {
                    }

                    // Bank code and its check digit, framed by bars, in the large header font next
                    // to the digitable line.
                    canvas.DrawText("|" + bankSlip.AccountBank.CodeBank + "-" + bankSlip.AccountBank.CodeBankDigit + "|", 1020, 40, paintText33);

                    canvas.DrawText(bankSlip.DigitableLine ?? "", 1135, 40, paintText33);

                    canvas.DrawText("LOCAL PAGAMENTO", 850, 65, paintText18);

                    canvas.DrawText("PAGAVÉL EM QUALQUER BANCO MESMO APÓS O VENCIMENTO", 850, 85, paintText18Bold);

                    canvas.DrawText("VENCIMENTO", 1760, 65, paintText18);

                    canvas.DrawText(bankSlip.DueDateDetailPrint ?? "", 1900, 85, paintText18Bold);

                    canvas.DrawText("BENEFICIÁRIO", 850, 105, paintText18);

                    canvas.DrawText(Session.Company.NameFantasy + " " + Session.Company.DocumentFormatted, 850, 125, paintText17);

                    canvas.DrawText("AGÊNCIA/CÓDIGO BENEFICIÁRIO", 1760, 105, paintText18);

                    canvas.DrawText(bankSlip.AccountBank.NumberAgency + " / " + bankSlip.AccountBank.NumberAssignor, 1900, 125, paintText18Bold);

                    canvas.DrawText("DATA DOCUMENTO", 850, 145, paintText18);

                    canvas.DrawText(bankSlip.DateDocument.FormatDatePtBR() ?? "", 850, 165, paintText18Bold);

                    canvas.DrawText("NUMERO DO DOCUMENTO", 1050, 145, paintText18);

                    canvas.DrawText(bankSlip.NumberDocument ?? "", 1050, 165, paintText18Bold);

                    canvas.DrawText("ESPECIE DOC.", 1300, 145, paintText18);

                    // Document type and acceptance are printed as fixed values, not read from the
                    // slip.
                    canvas.DrawText("DM", 1300, 165, paintText18Bold);

                    canvas.DrawText("ACEITE", 1450, 145, paintText18);

                    canvas.DrawText("N", 1450, 165, paintText18Bold);

                    canvas.DrawText("DATA PROCESSAMENTO", 1550, 145, paintText18);

                    canvas.DrawText(bankSlip.DateDocument.FormatDatePtBR() ?? "", 1550, 165, paintText18Bold);

                    canvas.DrawText("NOSSO NUMERO", 1760, 145, paintText18);

                    canvas.DrawText(bankSlip.OurNumberWithDV ?? "", 1900, 165, paintText18Bold);


                    canvas.DrawText("USO DO BANCO", 850, 185, paintText18);

                    // Bank-use and CIP values are drawn as empty text, leaving those cells blank.
                    canvas.DrawText("", 850, 205, paintText18Bold);


                    canvas.DrawText("CIP", 1000, 185, paintText18);

                    canvas.DrawText("", 1000, 205, paintText18Bold);


                    canvas.DrawText("CARTEIRA", 1100, 185, paintText18);

                    // Wallet, currency, and quantity are also fixed values.
                    canvas.DrawText("RG", 1100, 205, paintText18Bold);


                    canvas.DrawText("ESPÉCIE MOEDA", 1250, 185, paintText18);

                    canvas.DrawText("R$", 1250, 205, paintText18Bold);


                    canvas.DrawText("QUANTIDADE", 1400, 185, paintText18);

                    canvas.DrawText("1", 1400, 205, paintText18Bold);


                    canvas.DrawText("VALOR", 1550, 185, paintText18);

                    canvas.DrawText(bankSlip.Value.FormatBRLNoSign() ?? "", 1550, 205, paintText18Bold);


                    canvas.DrawText("(=) VALOR DOCUMENTO", 1760, 185, paintText18);
                    canvas.DrawText(bankSlip.Value.FormatBRLNoSign() ?? "", 1900, 205, paintText18Bold);


                    // Deduction, addition and charged-value boxes get empty text, so they print
                    // blank.
                    canvas.DrawText("(-) DESCONTO/ABATIMENTO", 1760, 225, paintText18);
                    canvas.DrawText("", 1900, 245, paintText18Bold);


                    canvas.DrawText("(-) OUTRAS DEDUÇÕES", 1760, 265, paintText18);
                    canvas.DrawText("", 1900, 285, paintText18Bold);


                    canvas.DrawText("(+) MORA/MULTA", 1760, 305, paintText18);
                    canvas.DrawText("", 1900, 325, paintText18Bold);


                    canvas.DrawText("(+) OUTROS ACRÉSCIMOS", 1760, 345, paintText18);
                    canvas.DrawText("", 1900, 365, paintText18Bold);


                    canvas.DrawText("(=) VALOR COBRADO", 1760, 385, paintText18);
                    canvas.DrawText("", 2100, 405, paintText18Bold);


                    canvas.DrawText("INSTRUÇÕES", 850, 225, paintText18);


                    // Running baseline for the instruction lines. It starts at 245, and each line
                    // that is actually drawn advances it by 18 pixels.
                    var lines = 245;

                    canvas.DrawText("- BOLETO REF. A COMPRA FEITA NA EMPRESA " + Session.Company.NameFantasy, 850, lines, paintText18Bold);
                    lines = lines + 18;
                    // Totals here come from the whole sale (final value and down payment), not
                    // from this slip.
                    canvas.DrawText("- VL TOTAL C/ DESC. " + _sale.ValueFinalSaleWithDiscountAndOthersValues.FormatBRLSign() + " VL DE ENTRADA " + _sale.InputValue.FormatBRLSign(), 850, lines, paintText18Bold);
                    lines = lines + 18;
                    // Shows which installment this slip is out of the slip's installment count.
                    canvas.DrawText($"- CONDIÇÃO DE PAGAMENTO: {_sale.PaymentConditionName} -  BOLETO {bankSlip.InstallmentsNumber} DE {bankSlip.Installments}", 850, lines, paintText18Bold);

                    if (bankSlip.PercentInterest > 0)
                    {
                        lines = lines + 18;
                        // Penalty amount is the slip value times PercentInterest divided by 100,
                        // printed next to the percentage.
                        var valueMulta = bankSlip.Value * (bankSlip.PercentInterest / 100);
                        canvas.DrawText("- APÓS " + bankSlip.DueDate.FormatDatePtBR() + " MULTA DE " + bankSlip.PercentInterest.FormatPercentagemSign() + " / " + valueMulta.FormatBRLSign(), 850, lines, paintText18Bold);
                    }

                    var messageProtest = "";

                    if (bankSlip.DaysToProtest > 0)
                    {
                        // The protest notice is appended to the monthly interest line below, so it
                        // appears only when PercentMonth is positive.
                        messageProtest = $"- SUJEITO A PROTESTO EM {bankSlip.DaysToProtest} DIA(S) APÓS O VENCIMENTO";
                    }

                    if (bankSlip.PercentMonth > 0)
                    {
                        lines = lines + 18;
                        canvas.DrawText("- JUROS AO MES DE " + bankSlip.PercentMonth.FormatPercentagemSign() + " " + messageProtest, 850, lines, paintText18Bold);
                    }

                    // The invoice reference is printed only when the sale has a positive fiscal
                    // invoice number.
                    if (_sale.FiscalInvoiceNumber > 0)
                    {
                        lines = lines + 18;
                        canvas.DrawText($"- BOLETO REF. A NF-E: {_sale.FiscalInvoiceNumber}", 850, lines, paintText18Bold);
                    }

                    // Default instructions follow the optional lines, each on its own line in
                    // upper case.
                    foreach (var bankSlipDefaultInstruction in bankSlipDefaultInstructions)
                    {
                        lines = lines + 18;
                        canvas.DrawText("- " + bankSlipDefaultInstruction.Instruction.ToUpperCase(), 850, lines, paintText18Bold);
                    }

                    if (bankSlip.PercentDiscount > 0)
                    {
                        // This is the amount to charge after the discount, not the discount
                        // itself: value minus value times PercentDiscount divided by 100.
                        var valorDiscont = bankSlip.Value - (bankSlip.Value * (bankSlip.PercentDiscount / 100));
                        // Drawn at the fixed baseline 395, not at the running offset, so its
                        // position does not depend on how many instruction lines precede it.
                        canvas.DrawText("   **** ATÉ O VENCIMENTO CONCEDER DESCONTO DE " + bankSlip.PercentDiscount.FormatPercentagemSign() + " / COBRAR " + valorDiscont.FormatBRLSign() + " ****", 850, 395, paintText18Bold);
                    }

                    canvas.DrawText("PAGADOR:", 850, 430, paintText18);

                    canvas.DrawText(_sale.Client.Name.ToUpper() + " " + _sale.Client.DocumentFormatted, 950, 430, paintText17);

                    canvas.DrawText(_sale.Client.StreetFiscal.ToUpper() + ", " + _sale.Client.CityStateFiscal, 950, 450, paintText18Bold);

                    canvas.DrawText("FICHA DE COMP.", 1850, 430, paintText18);

                    canvas.DrawText("AUTENTICAÇÃO MECÂNICA", 1850, 450, paintText18);

                    // Dashed cut line at canvas x 2200 separates the form from the delivery
                    // receipt below it on the bitmap.
                    canvas.DrawLine(2200, 0, 2200, 576, paintStrokCut);

                    //recibo de entrega

                    canvas.RotateDegrees(270, largura / 2, largura / 2);


                    // After the further 270-degree turn about the same pivot, the total rotation
                    // is 360 degrees, so these coordinates are plain bitmap columns and rows. The
                    // receipt box sits between rows 2300 and 2600.
                    canvas.DrawLine(0, 2300, 0, 2600, paintBlack);
                    canvas.DrawLine(575, 2300, 576, 2600, paintBlack);
                    canvas.DrawLine(0, 2300, 576, 2300, paintBlack);
                    canvas.DrawText("RECIBO DE ENTREGA", 200, 2330, paintText18);

                    canvas.DrawLine(0, 2350, 576, 2350, paintBlack);


                    canvas.DrawText("CONFIRMO QUE RECEBI O BOLETO", 25, 2400, paintText18);

                    canvas.DrawText("NO VALOR DE " + bankSlip.Value.FormatBRLNoSign() + " COM VENCIMENTO EM " + bankSlip.DueDateDetailPrint, 25, 2425, paintText18);

                    canvas.DrawText("NOSSO NUMERO " + bankSlip.OurNumberWithDV + " ", 25, 2450, paintText18);

                    canvas.DrawText("NUMERO DOCUMENTO " + bankSlip.NumberDocument, 25, 2475, paintText18);

                    canvas.DrawLine(25, 2535, 500, 2535, paintBlack);

                    canvas.DrawText("CLIENTE: " + _sale.Client.Name.ToUpper(), 25, 2555, paintText18);

                    // Timestamp taken at render time, not from the slip or sale.
                    canvas.DrawText($"{DateTime.Now:dd/MM/yy HH:mm}", 25, 2580, paintText18);

                    // Rule lines at rows 2100 and 2600 frame the area around the receipt.
                    canvas.DrawLine(0, 2100, 576, 2100, paintBlack);
                    canvas.DrawLine(0, 2600, 576, 2600, paintBlack);

                    // Each slip's bitmap is collected, and all of them are output together after
                    // the loop.
                    listBulletImage.Add(bitMap);
                }

                // In image-only mode, the session file list is replaced by the saved PDF. The
                // method returns before any printing.
                if (generateImageOnly)
                {
                    var serviceFile = new ServiceFile();
                    Session.File.Clear();
                    // The PDF page height is 2500, 300 pixels shorter than the bitmap.
                    Session.File.AddRange(await serviceFile.SavePDF(listBulletImage, largura, height - 300));
                    return;
                }

                // All slip images are sent to the Bluetooth printer in one call.
                await Common.Bluetooth.Print(listBulletImage);
            }
            catch (Exception ex)
            {
                // The on-screen error is shown only when printing was requested; the log entry
                // below is written in both modes.
                if (!generateImageOnly)
                {
                    var messages = new Messages();
                    await messages.Show("Erro ao gerar o(s) boleto(s) para impressão. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
                }

                var repositoryLogApp = new RepositoryLogApp();
                // The log message names the sale number and client.
                var error = $"Não foi possível gerar o boleto do pedido {_sale.Number} - {_sale.Client.Name}. Verifique o cadastro do cliente é necessário preencher todos os dados, verifique a condição de pagamento escolhida e a conta bancária";
                repositoryLogApp.Add(error, "Sem detalhes");
                // The flag is reset on Session.SaleCurrent, even when a different sale was passed
                // in.
                Session.SaleCurrent.PrintingBankSlip = false;
            }
        }

        #endregion

    }
}
