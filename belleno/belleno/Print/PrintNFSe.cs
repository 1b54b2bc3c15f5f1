/*
 * Renders a sale's service invoice as a 576-pixel-wide SkiaSharp bitmap, then either prints it
 * over Bluetooth or saves it as a PDF into Session.File. The flow matches the goods invoice: a
 * sizing pass over the items fixes the bitmap height, then the sections are drawn top to bottom
 * with one running Y cursor, and generateImageOnly chooses the output step. The data differs: it
 * reads the sale's NFSe record, draws a QR code from its access link, shows the company's
 * municipal registration, and prints the tax block as fixed zeros. A failure anywhere ends in the
 * catch, which alerts and logs.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.ManagmentBankSlip;
using _belleno.Model.Commercial;
using _belleno.Repository;
using SkiaSharp;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.Print
{
    /// <summary>
    /// Static entry point with no state of its own; company data is read from Session while
    /// drawing.
    /// </summary>
    public static class PrintNFSe
    {
        /// <summary>
        /// Falls back to Session.SaleCurrent when no sale is passed; generateImageOnly selects PDF
        /// output and suppresses the error dialog.
        /// </summary>
        public static async Task Print(Sale sale = null, bool generateImageOnly = false)
        {
            var _sale = sale ?? Session.SaleCurrent;
            try
            {
                LoadEmbeddedResource loadEmbeddedResource = new LoadEmbeddedResource();

                // Row step in pixels, shared by the height estimate and the drawing cursor.
                var heightItens = 25;
                // Labels longer than 32 characters wrap onto one extra row.
                int charsMaxLine = 32;
                // Cursor start for the first item row, just under the header line at 785.
                int interyPrintingProduct = 815;
                bool printAditionalLineProduct = false;
                int lineAditional = 0;

                // Sizing pass: sets item.ProductPrint to the product name alone, which the drawing
                // loop later reads, and counts rows per item: one, plus one for a wrapped name,
                // plus one for a discount.
                foreach (var item in _sale.SaleItem)
                {
                    item.ProductPrint = $"{item.Product.Name}";
                    printAditionalLineProduct = item.ProductPrint.Length > charsMaxLine;
                    if (printAditionalLineProduct)
                        lineAditional += 1;
                    if (item.PercentDiscount > 0)
                        lineAditional += 2;
                    else
                        lineAditional += 1;
                }

                // Example: three short items, one of them discounted, count 1 + 1 + 2 = 4 rows, so
                // the height is 1650 + 4 × 25 = 1750.
                var highAditional = lineAditional * heightItens;
                var height = 1650 + highAditional;
                var width = 576;

                string logo = string.Empty;

                string danfe = "DANFE SIMPLIFICADA";
                string nfe = "DOCUMENTO AUXILIAR";
                string nfe2 = "DA NOTA FISCAL ELETRONICA";
                string key = _sale.NFSe.KeyAccess;

                // The bitmap size is fixed here; anything drawn past its height is clipped, so new
                // rows below the items need a larger base height.
                var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                var paint = new SKPaint { TextSize = 26, Color = SKColors.Black };
                var paint2 = new SKPaint { TextSize = 20, Color = SKColors.Black };
                var paint3 = new SKPaint { TextSize = 18, Color = SKColors.Black };
                var paint4 = new SKPaint { TextSize = 14, Color = SKColors.Black };
                var paintLine = new SKPaint { Color = SKColors.Black };
                var paintLine2 = new SKPaint { Color = SKColors.Red };
                var paintWhite = new SKPaint { Color = SKColors.White };

                SKPaint paintDash = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0),
                };

                var canvas = new SKCanvas(bitmap);
                canvas.DrawColor(SKColors.White, SKBlendMode.Lighten);
                paintLine.StrokeWidth = 1;
                // QR code generated from the NFSe access link, placed at x 335, y 125 in the right
                // part of the header.
                canvas.DrawBitmap(GenerateBarcode.GenerateQrCode(_sale.NFSe.KeyAccessLink), 335, 125, paintWhite);
                canvas.DrawLine(0, 0, 575, 0, paintLine);

                canvas.DrawText(danfe, 240, 50, paint);

                // Any failure while loading or resizing the embedded logo is swallowed, and the
                // invoice renders without it.
                try
                {
                    var bill = loadEmbeddedResource.LoadImage("NFSe");
                    var resized = bill.Resize(new SKImageInfo(120, 120), SKFilterQuality.High);
                    canvas.DrawBitmap(resized, 50, 5, paintWhite);

                }
                catch (Exception e) { }

                canvas.DrawText(nfe, 270, 75, paint3);
                canvas.DrawText(nfe2, 245, 100, paint3);
                canvas.DrawLine(0, 130, 576, 130, paintLine);

                // This divider runs down to the header's closing line at 370, which sits lower
                // than in the goods invoice because the issuer block here uses wider row spacing.
                canvas.DrawLine(345, 135, 345, 370, paintLine);

                // The trade name is limited to 34 characters for the left column.
                var name = Session.Company.NameFantasy.Length > 34 ?
                Session.Company.NameFantasy.Substring(0, 34) : Session.Company.NameFantasy;

                canvas.DrawText($"{name.RemoveAccents()}", 5, 155, paint3);
                canvas.DrawText($"{Session.Company.Phone}", 5, 185, paint3);
                canvas.DrawText($"{Session.Company.DocumentFormattedFiscal}", 5, 215, paint3);
                canvas.DrawText($"{Session.Company.MunicipalRegistrationFiscal}", 5, 245, paint3);
                canvas.DrawText($"{Session.Company.StreetDetail}", 5, 280, paint3);
                canvas.DrawText($"{Session.Company.PostalCodeFormattedFiscal}", 5, 315, paint3);
                canvas.DrawText($"{Session.Company.CityStateDetail}", 5, 350, paint3);
                // The RPS number, the fixed series text and the creation date sit between the
                // header line at 370 and the line at 460.
                canvas.DrawText($"Nº RPS: {_sale.NFSe.Number}", 5, 400, paint3);
                canvas.DrawText($"SERIE: RPS", 5, 425, paint3);
                canvas.DrawText($"EMISSAO: {_sale.NFSe.CreatedAtDetail}", 5, 450, paint3);

                canvas.DrawLine(0, 370, 576, 370, paintLine);

                canvas.DrawLine(0, 460, 576, 460, paintLine);
                canvas.DrawText($"TOMADOR DO SERVIÇO", 220, 490, paint3);
                canvas.DrawLine(0, 510, 576, 510, paintLine);

                // Recipient fields are read directly from the client, so a missing client or a
                // null field throws and ends in the catch.
                canvas.DrawText($"{_sale.Client.Name.RemoveAccents().ToUpper()}", 5, 535, paint3);
                canvas.DrawText($"{_sale.Client.Document.FormatDocumentFiscal()}", 5, 560, paint3);
                canvas.DrawText($"{_sale.Client.StateRegistrationFiscal.ToUpper()}", 5, 585, paint3);
                canvas.DrawText($"{_sale.Client.StreetFiscal.ToUpper()}", 5, 610, paint3);
                canvas.DrawText($"{_sale.Client.PostalCodeFormattedFiscal}", 5, 635, paint3);
                canvas.DrawText($"{_sale.Client.CityStateFiscal.ToUpper()}", 5, 660, paint3);

                canvas.DrawLine(0, 680, 576, 680, paintLine);
                canvas.DrawText($"SEVIÇOS", 250, 715, paint3);
                canvas.DrawLine(0, 735, 576, 735, paintLine);
                canvas.DrawText($"ITEM", 5, 765, paint3);
                canvas.DrawText($"QTD", 358, 765, paint3);
                canvas.DrawText($"VALOR", 410, 765, paint3);
                canvas.DrawText($"TOTAL R$", 490, 765, paint3);
                canvas.DrawLine(0, 785, 576, 785, paintLine);

                // Drawing pass sorted by product name; the row counts match the sizing pass, so
                // sorting does not change the height.
                foreach (var item in _sale.SaleItem.OrderBy(ew => ew.Product.Name))
                {
                    printAditionalLineProduct = item.ProductPrint.Length > charsMaxLine;
                    int charsSubstringProduct = item.ProductPrint.Length > charsMaxLine ? charsMaxLine : item.ProductPrint.Length;

                    // Discounted line total, left-padded with spaces to 8 characters; the VALOR
                    // column shows PriceSold instead.
                    var priceReal = item.PriceSoldWithDiscount.FormatBRLNoSign().PadLeft(8, ' ');
                    // Fractioned products show decimal quantities; all others are converted to
                    // integers.
                    var quantity = item.Product.IsFractioned ? item.Quantity.FormatBRLNoSign() : item.Quantity.ToInt().ToString();

                    canvas.DrawText($"{item.ProductPrint.Substring(0, charsSubstringProduct).RemoveAccents().ToUpper()}", 2, interyPrintingProduct, paint3);
                    canvas.DrawText($"{quantity}", 360, interyPrintingProduct, paint3);
                    canvas.DrawText($"{item.PriceSold.FormatBRLNoSign()}", 412, interyPrintingProduct, paint3);
                    canvas.DrawText($"{priceReal}", 495, interyPrintingProduct, paint3);

                    // A 45-character name prints characters 0–31 on the main row and the last 13
                    // here, without upper-casing.
                    if (printAditionalLineProduct)
                    {
                        interyPrintingProduct += heightItens;
                        canvas.DrawText($"{item.ProductPrint.Substring(charsMaxLine, item.ProductPrint.Length - charsMaxLine).RemoveAccents()}", 5, interyPrintingProduct, paint3);
                    }

                    interyPrintingProduct += heightItens;

                    if (item.PercentDiscount > 0)
                    {
                        // When IsPercentDiscount is false, PercentDiscount is shown as a currency
                        // amount; when it is true, it is shown as a number followed by " %".
                        string discount = !item.IsPercentDiscount ? $"{item.PercentDiscount.FormatBRLSign()}" : $"{item.PercentDiscount.FormatBRLNoSign()} %";
                        canvas.DrawText($" - Desconto: {discount}", 5, interyPrintingProduct, paint3);
                        interyPrintingProduct += heightItens;
                    }
                }

                // The column dividers have to follow the loop because their lower end, 25 pixels
                // past the cursor, depends on how many rows were drawn.
                interyPrintingProduct += 25;
                canvas.DrawLine(356, 735, 356, interyPrintingProduct + 25, paintLine);
                canvas.DrawLine(408, 735, 408, interyPrintingProduct + 25, paintLine);
                canvas.DrawLine(488, 735, 488, interyPrintingProduct + 25, paintLine);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);

                interyPrintingProduct += 25;
                canvas.DrawText($"CALCULO DO IMPOSTO", 180, interyPrintingProduct, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);
                interyPrintingProduct += 25;

                canvas.DrawText($"BC ISS", 5, interyPrintingProduct, paint3);
                canvas.DrawText($"VL ISS", 90, interyPrintingProduct, paint3);
                canvas.DrawText($"BC ISS ST", 190, interyPrintingProduct, paint3);
                canvas.DrawText($"VL ISS ST", 290, interyPrintingProduct, paint3);
                canvas.DrawText($"DESC.", 400, interyPrintingProduct, paint3);
                canvas.DrawText($"VL TOT. NFE", 470, interyPrintingProduct, paint3);

                interyPrintingProduct += 25;

                // Discount is ValueFinalSale minus ValueFinalSaleWithDiscount, e.g. 250 − 200 =
                // 50; the total is repeated in the receipt.
                var totalNFe = _sale.ValueFinalSaleWithDiscountAndOthersValues;
                var totalDiscount = _sale.ValueFinalSale - _sale.ValueFinalSaleWithDiscount;

                // The four tax columns print the literal "0,00" instead of values from the NFSe
                // record.
                canvas.DrawText($"0,00", 5, interyPrintingProduct, paint3);
                canvas.DrawText($"0,00", 90, interyPrintingProduct, paint3);
                canvas.DrawText($"0,00", 190, interyPrintingProduct, paint3);
                canvas.DrawText($"0,00", 290, interyPrintingProduct, paint3);
                canvas.DrawText($"{totalDiscount.FormatBRLNoSign()}", 400, interyPrintingProduct, paint3);
                canvas.DrawText($"{totalNFe.FormatBRLNoSign()}", 480, interyPrintingProduct, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 575, interyPrintingProduct, paintLine);
                interyPrintingProduct += 35;
                canvas.DrawText($"AUTORIZACAO", 240, interyPrintingProduct, paint3);
                interyPrintingProduct += 25;
                canvas.DrawText($"AUTORIZADO O USO DA NFS-E", 170, interyPrintingProduct, paint3);
                // The access key is printed as the authorization line; with no contingency branch,
                // this section is always the same two lines.
                canvas.DrawText($"{_sale.NFSe.KeyAccess}", 250, interyPrintingProduct += 25, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);
                // The outer frame sides run from the top to the current cursor, closing the
                // invoice just above the footer.
                canvas.DrawLine(0, 0, 0, interyPrintingProduct, paintLine);
                canvas.DrawLine(575, 0, 575, interyPrintingProduct, paintLine);

                canvas.DrawText("APLICATIVO BELLENO - WHATS (00) 0 0000-0000", 35, interyPrintingProduct += 25, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintDash);

                interyPrintingProduct += 25;
                // The receipt frame sides are a fixed 335 pixels high.
                canvas.DrawLine(0, interyPrintingProduct, 0, interyPrintingProduct + 335, paintLine);
                canvas.DrawLine(575, interyPrintingProduct, 575, interyPrintingProduct + 335, paintLine);
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);

                // Each += inside an argument advances the cursor before the text is drawn.
                canvas.DrawText($"RECIBO", 240, interyPrintingProduct += 25, paint3);
                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);
                canvas.DrawText($"CONFIRMO QUE RECEBI OS SERVIÇOS", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"DA NFE  {_sale.NFSe.Number} SERIE  {_sale.NFSe.Serie} EMITIDA EM  {_sale.NFSe.CreatedAtDetail} ", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"PELA EMPRESA: {Session.Company.NameFantasy.RemoveAccents()}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"{Session.Company.DocumentFormattedFiscal}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"PEDIDO REALIZADO EM: {_sale.CreatedAt.FormatDatePtBR()} VALOR TOTAL: {totalNFe.FormatBRLSign()}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"FORMA DE PAGAMENTO: {_sale.FormPayment.Name}", 25, interyPrintingProduct += 25, paint3);
                interyPrintingProduct += 35;
                canvas.DrawLine(25, interyPrintingProduct, 551, interyPrintingProduct, paintLine);
                canvas.DrawText($"CLIENTE: {_sale.Client.Name.RemoveAccents().ToUpper()}", 25, interyPrintingProduct += 25, paint3);
                // Time of rendering, taken from the device clock.
                canvas.DrawText($"{DateTime.Now:dd/MM/yy HH:mm}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawLine(0, interyPrintingProduct + 50, 576, interyPrintingProduct + 50, paintLine);

                // PDF mode replaces the contents of Session.File with the single saved PDF;
                // otherwise the bitmap is sent to the Bluetooth printer.
                if (generateImageOnly)
                {
                    var service = new Service.ServiceFile();
                    Session.File.Clear();
                    Session.File.Add(await service.SavePDF(bitmap, width, height));
                }
                else
                {
                    await Bluetooth.Print(bitmap, 256);
                }
            }
            catch (Exception ex)
            {
                // The alert is shown only when printing; failures during PDF generation are only
                // logged.
                if (!generateImageOnly)
                {
                    var message = new Messages();
                    await message.Show("Erro ao gerar a NFe para impressão", true, ETypeAlert.Error, 1);
                }

                var repositoryLogApp = new RepositoryLogApp();
                // Client?.Name lets the log text still be built when the failure came from a
                // missing client.
                string indentError = $"Não foi possível gerar a NF-e do pedido {_sale.Number} - {_sale.Client?.Name}. Verifique o cadastro do cliente é necessário preencher todos os dados.";
                repositoryLogApp.Add(indentError, "Sem detalhes");
            }
        }
    }
}
