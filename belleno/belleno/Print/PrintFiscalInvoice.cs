/*
 * Renders a sale's electronic fiscal invoice as a 576-pixel-wide SkiaSharp bitmap, then either
 * prints it over Bluetooth or saves it as a PDF into the session's file list. A first pass over
 * the sale items builds each item's print label and counts its extra text rows, and that count
 * fixes the bitmap height before anything is drawn. Drawing then runs top to bottom with one
 * running Y cursor: header and logo, issuer data from Session.Company, access-key barcode,
 * recipient, item table, tax totals, authorization status and a detachable receipt. Every step
 * sits inside one try block, so any failure ends in the catch, which logs the sale and clears its
 * printing flag.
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
    public static class PrintFiscalInvoice
    {
        /// <summary>
        /// Uses the given sale or, when it is null, Session.SaleCurrent; generateImageOnly selects
        /// PDF output instead of Bluetooth printing and also suppresses the error dialog.
        /// </summary>
        public static async Task Print(Sale sale = null, bool generateImageOnly = false)
        {
            var _sale = sale ?? Session.SaleCurrent;
            try
            {
                LoadEmbeddedResource loadEmbeddedResource = new LoadEmbeddedResource();

                // Vertical step in pixels for each item row; the same value drives both the height
                // estimate and the cursor advance in the drawing loop, which keeps the two in
                // step.
                var heightItens = 25;
                // Item labels longer than this wrap: the first 32 characters go on the row with
                // the numbers and the rest on one extra row below.
                int charsMaxLine = 32;
                // Y position of the first item row, just under the table header line drawn at 785;
                // this variable is the running cursor for everything drawn after the items.
                int interyPrintingProduct = 815;
                bool printAditionalLineProduct = false;
                int lineAditional = 0;

                // Sizing pass; it has to run before the drawing loop because it is where
                // item.ProductPrint is filled, and the drawing loop reads it. Each item counts one
                // row, plus one when its label wraps, plus one more when it has a discount.
                foreach (var item in _sale.SaleItem)
                {
                    item.ProductPrint = $"{item.Product.Name} | {item.Product.TypeUnit}";
                    printAditionalLineProduct = item.ProductPrint.Length > charsMaxLine;
                    if (printAditionalLineProduct)
                        lineAditional += 1;
                    if (item.PercentDiscount > 0)
                        lineAditional += 2;
                    else
                        lineAditional += 1;
                }

                // Example: one item with a 40-character label and a discount (1 + 2 = 3 rows) and
                // one short item without a discount (1 row) give 4 × 25 = 100, so the bitmap is
                // 1650 + 100 = 1750 pixels tall; 1650 is the part of the height that does not
                // depend on the items.
                var highAditional = lineAditional * heightItens;
                var height = 1650 + highAditional;
                var width = 576;

                string logo = string.Empty;

                string danfe = "DANFE SIMPLIFICADA";
                string nfe = "DOCUMENTO AUXILIAR";
                string nfe2 = "DA NOTA FISCAL ELETRONICA";
                string key = _sale.FiscalInvoice.KeyAccess;

                // The bitmap height cannot change after this, so anything drawn below it is
                // clipped; new content under the items needs a matching increase in the base
                // height.
                var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                var paint = new SKPaint { TextSize = 26, Color = SKColors.Black };
                var paint2 = new SKPaint { TextSize = 20, Color = SKColors.Black };
                var paint3 = new SKPaint { TextSize = 18, Color = SKColors.Black };
                var paint4 = new SKPaint { TextSize = 14, Color = SKColors.Black };
                var paintLine = new SKPaint { Color = SKColors.Black };
                var paintLine2 = new SKPaint { Color = SKColors.Red };
                var paintWhite = new SKPaint { Color = SKColors.White };

                // Dashed stroke, 7 pixels on and 7 off, used only for the cut line between the
                // invoice and the receipt.
                SKPaint paintDash = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0),
                };

                var canvas = new SKCanvas(bitmap);
                // Fills the new bitmap with white; with Lighten the result is the lighter of white
                // and the existing pixel, which is always white.
                canvas.DrawColor(SKColors.White, SKBlendMode.Lighten);
                paintLine.StrokeWidth = 1;
                // Barcode built from the access key with its spaces removed, placed below the
                // issuer block; KeyAccessDetail is printed as text under it at y 450.
                canvas.DrawBitmap(GenerateBarcode.Generate128(_sale.FiscalInvoice.KeyAccess.Replace(" ", "")), 0, 325, paintWhite);
                canvas.DrawText(_sale.FiscalInvoice.KeyAccessDetail, 10, 450, paint2);

                canvas.DrawLine(0, 0, 575, 0, paintLine);

                canvas.DrawText(danfe, 240, 50, paint);

                // The logo is optional: any failure while loading or resizing the embedded image
                // is swallowed, and the rest of the invoice still renders without it.
                try
                {
                    var bill = loadEmbeddedResource.LoadImage("FiscalInvoice");
                    var resized = bill.Resize(new SKImageInfo(120, 120), SKFilterQuality.High);
                    canvas.DrawBitmap(resized, 50, 5, paintWhite);
                }
                catch (Exception e) { }

                canvas.DrawText(nfe, 270, 75, paint3);
                canvas.DrawText(nfe2, 245, 100, paint3);
                canvas.DrawLine(0, 130, 576, 130, paintLine);

                // Vertical divider that splits the header into issuer data on the left and invoice
                // number, series, nature, operation and issue date on the right.
                canvas.DrawLine(345, 135, 345, 315, paintLine);

                // The trade name is cut to 34 characters, which keeps it in the left column before
                // the divider at x 345.
                var name = Session.Company.NameFantasy.Length > 34 ?
                Session.Company.NameFantasy.Substring(0, 34) : Session.Company.NameFantasy;


                canvas.DrawText($"{name.RemoveAccents()}", 5, 155, paint3);
                canvas.DrawText($"{Session.Company.Phone}", 5, 175, paint3);
                canvas.DrawText($"{Session.Company.DocumentFormattedFiscal}", 5, 195, paint3);
                canvas.DrawText($"{Session.Company.StateRegistrationFiscal}", 5, 225, paint3);
                canvas.DrawText($"{Session.Company.StreetDetail}", 5, 250, paint3);
                canvas.DrawText($"{Session.Company.PostalCodeFormattedFiscal}", 5, 275, paint3);
                canvas.DrawText($"{Session.Company.CityStateDetail}", 5, 300, paint3);
                canvas.DrawText($"NFe: {_sale.FiscalInvoice.Number}", 350, 155, paint3);
                canvas.DrawText($"SERIE: {_sale.FiscalInvoice.Serie}", 350, 180, paint3);
                canvas.DrawText($"NATUREZA: {_sale.TypeSale.Name}", 350, 215, paint3);
                canvas.DrawText($"OPERACAO: {_sale.FiscalInvoice.TypeOperationDetail}", 350, 250, paint3);
                canvas.DrawText($"EMISSAO: {_sale.FiscalInvoice.DataEmissaoDetail}", 350, 285, paint3);

                canvas.DrawLine(0, 315, 576, 315, paintLine);

                canvas.DrawLine(0, 460, 576, 460, paintLine);
                canvas.DrawText($"DESTINATARIO", 230, 490, paint3);
                canvas.DrawLine(0, 510, 576, 510, paintLine);

                // Recipient fields are read directly from the sale's client, so a missing client
                // or a null field throws and sends the whole render to the catch block, whose log
                // text asks for a complete client record.
                canvas.DrawText($"{_sale.Client.Name.RemoveAccents().ToUpper()}", 5, 535, paint3);
                canvas.DrawText($"{_sale.Client.Document.FormatDocumentFiscal()}", 5, 560, paint3);
                canvas.DrawText($"{_sale.Client.StateRegistrationFiscal.ToUpper()}", 5, 585, paint3);
                canvas.DrawText($"{_sale.Client.StreetFiscal.ToUpper()}", 5, 610, paint3);
                canvas.DrawText($"{_sale.Client.PostalCodeFormattedFiscal}", 5, 635, paint3);
                canvas.DrawText($"{_sale.Client.CityStateFiscal.ToUpper()}", 5, 660, paint3);

                canvas.DrawLine(0, 680, 576, 680, paintLine);
                canvas.DrawText($"PRODUTO", 250, 715, paint3);
                canvas.DrawLine(0, 735, 576, 735, paintLine);
                canvas.DrawText($"ITEM", 5, 765, paint3);
                canvas.DrawText($"QTD", 358, 765, paint3);
                canvas.DrawText($"VALOR", 410, 765, paint3);
                canvas.DrawText($"TOTAL R$", 490, 765, paint3);
                canvas.DrawLine(0, 785, 576, 785, paintLine);

                // Drawing pass in product-name order; each item takes the same number of rows as
                // in the sizing pass, so the sort order does not affect the height.
                foreach (var item in _sale.SaleItem.OrderBy(ew => ew.Product.Name))
                {
                    printAditionalLineProduct = item.ProductPrint.Length > charsMaxLine;
                    // Length of the first row's text: the whole label when it fits, otherwise the
                    // first 32 characters.
                    int charsSubstringProduct = item.ProductPrint.Length > charsMaxLine ? charsMaxLine : item.ProductPrint.Length;

                    // Line total after discount, left-padded with spaces to 8 characters for the
                    // TOTAL column.
                    var priceReal = item.PriceSoldWithDiscount.FormatBRLNoSign().PadLeft(8, ' ');
                    // Fractioned products show the quantity with decimal formatting; all others
                    // show it converted to an integer.
                    var quantity = item.Product.IsFractioned ? item.Quantity.FormatBRLNoSign() : item.Quantity.ToInt().ToString();

                    canvas.DrawText($"{item.ProductPrint.Substring(0, charsSubstringProduct).RemoveAccents().ToUpper()}", 2, interyPrintingProduct, paint3);
                    canvas.DrawText($"{quantity}", 360, interyPrintingProduct, paint3);
                    // The VALOR column takes PriceSold, while the TOTAL column takes
                    // PriceSoldWithDiscount.
                    canvas.DrawText($"{item.PriceSold.FormatBRLNoSign()}", 412, interyPrintingProduct, paint3);
                    canvas.DrawText($"{priceReal}", 495, interyPrintingProduct, paint3);

                    // Wrapped remainder: a 40-character label prints characters 0–31 on the main
                    // row and the remaining 8 here, one row lower; unlike the first part, this
                    // text is not upper-cased.
                    if (printAditionalLineProduct)
                    {
                        interyPrintingProduct += heightItens;
                        canvas.DrawText($"{item.ProductPrint.Substring(charsMaxLine, item.ProductPrint.Length - charsMaxLine).RemoveAccents()}", 5, interyPrintingProduct, paint3);
                    }

                    // Moves past the item's main row, or past its wrapped row when there is one.
                    interyPrintingProduct += heightItens;

                    // Discount row: when IsPercentDiscount is false, PercentDiscount is printed as
                    // a currency amount; when it is true, it is printed as a number followed by "
                    // %".
                    if (item.PercentDiscount > 0)
                    {
                        string discount = !item.IsPercentDiscount ? $"{item.PercentDiscount.FormatBRLSign()}" : $"{item.PercentDiscount.FormatBRLNoSign()} %";
                        canvas.DrawText($" - Desconto: {discount}", 5, interyPrintingProduct, paint3);

                        interyPrintingProduct += heightItens;
                    }
                }

                // The column dividers for QTD, VALOR and TOTAL are drawn only now because their
                // lower end depends on where the cursor stopped after the last item; they run from
                // the header line at 735 to 25 pixels past the cursor.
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

                canvas.DrawText($"BC ICMS", 5, interyPrintingProduct, paint3);
                canvas.DrawText($"VL ICMS", 90, interyPrintingProduct, paint3);
                canvas.DrawText($"BC ICMS ST", 190, interyPrintingProduct, paint3);
                canvas.DrawText($"VL ICMS ST", 290, interyPrintingProduct, paint3);
                canvas.DrawText($"DESC.", 400, interyPrintingProduct, paint3);
                canvas.DrawText($"VL TOT. NFE", 470, interyPrintingProduct, paint3);

                interyPrintingProduct += 25;

                // This total appears in the tax block and again in the receipt; the discount
                // column is ValueFinalSale minus ValueFinalSaleWithDiscount, e.g. 100 − 90 = 10.
                var totalNFe = _sale.ValueFinalSaleWithDiscountAndOthersValues;
                var totalDiscount = _sale.ValueFinalSale - _sale.ValueFinalSaleWithDiscount;

                canvas.DrawText($"{_sale.FiscalInvoice.ValueBaseICMS.FormatBRLNoSign()}", 5, interyPrintingProduct, paint3);
                canvas.DrawText($"{_sale.FiscalInvoice.ValueICMS.FormatBRLNoSign()}", 90, interyPrintingProduct, paint3);
                canvas.DrawText($"{_sale.FiscalInvoice.ValueBaseST.FormatBRLNoSign()}", 190, interyPrintingProduct, paint3);
                canvas.DrawText($"{_sale.FiscalInvoice.ValueST.FormatBRLNoSign()}", 290, interyPrintingProduct, paint3);
                canvas.DrawText($"{totalDiscount.FormatBRLNoSign()}", 400, interyPrintingProduct, paint3);
                canvas.DrawText($"{totalNFe.FormatBRLNoSign()}", 480, interyPrintingProduct, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 575, interyPrintingProduct, paintLine);
                interyPrintingProduct += 35;
                canvas.DrawText($"AUTORIZACAO", 240, interyPrintingProduct, paint3);

                // A contingency date takes precedence over the protocol date; both branches draw
                // two lines and advance the cursor by 50, so the layout below is the same either
                // way.
                if (_sale.FiscalInvoice.DateContingency.HasValue)
                {
                    interyPrintingProduct += 25;
                    canvas.DrawText($"DANFE EMITIDA EM CONTINGENCIA", 140, interyPrintingProduct, paint3);
                    canvas.DrawText($"DECORRENTE DE PROBLEMAS TECNICOS", 120, interyPrintingProduct += 25, paint3);
                }
                else
                {
                    interyPrintingProduct += 25;
                    canvas.DrawText($"AUTORIZADO O USO DA NF-E", 190, interyPrintingProduct, paint3);
                    canvas.DrawText($"{_sale.FiscalInvoice.DateProtocol.Value.FormatDatePtBR(true)}", 235, interyPrintingProduct += 25, paint3);
                }
                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);
                // The outer left and right borders are drawn from the top down to the current
                // cursor, closing the invoice frame above the footer and cut line.
                canvas.DrawLine(0, 0, 0, interyPrintingProduct, paintLine);
                canvas.DrawLine(575, 0, 575, interyPrintingProduct, paintLine);

                // The += inside the argument moves the cursor down before this text is drawn; the
                // receipt section uses the same pattern throughout.
                canvas.DrawText("APLICATIVO BELLENO - WHATS (00) 0 0000-0000", 35, interyPrintingProduct += 25, paint3);

                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintDash);

                interyPrintingProduct += 25;
                // The receipt frame sides are a fixed 335 pixels tall, however many lines the
                // receipt prints.
                canvas.DrawLine(0, interyPrintingProduct, 0, interyPrintingProduct + 335, paintLine);
                canvas.DrawLine(575, interyPrintingProduct, 575, interyPrintingProduct + 335, paintLine);
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);

                canvas.DrawText($"RECIBO", 240, interyPrintingProduct += 25, paint3);
                interyPrintingProduct += 25;
                canvas.DrawLine(0, interyPrintingProduct, 576, interyPrintingProduct, paintLine);
                canvas.DrawText($"CONFIRMO QUE RECEBI OS PRODUTOS", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"DA NFE  {_sale.FiscalInvoice.Number} SERIE  {_sale.FiscalInvoice.Serie} EMITIDA EM  {_sale.FiscalInvoice.DataEmissaoDetail} ", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"PELA EMPRESA: {Session.Company.NameFantasy.RemoveAccents()}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"{Session.Company.DocumentFormattedFiscal}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"PEDIDO REALIZADO EM: {_sale.CreatedAt.FormatDatePtBR()} VALOR TOTAL: {totalNFe.FormatBRLSign()}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawText($"FORMA DE PAGAMENTO: {_sale.FormPayment.Name}", 25, interyPrintingProduct += 25, paint3);
                interyPrintingProduct += 35;
                canvas.DrawLine(25, interyPrintingProduct, 551, interyPrintingProduct, paintLine);
                canvas.DrawText($"CLIENTE: {_sale.Client.Name.RemoveAccents().ToUpper()}", 25, interyPrintingProduct += 25, paint3);
                // Time of rendering, taken from the device clock rather than from the sale.
                canvas.DrawText($"{DateTime.Now:dd/MM/yy HH:mm}", 25, interyPrintingProduct += 25, paint3);
                canvas.DrawLine(0, interyPrintingProduct + 50, 576, interyPrintingProduct + 50, paintLine);

                // Image-only mode replaces whatever is in Session.File with the single PDF
                // produced from the bitmap; otherwise the bitmap goes to the Bluetooth printer.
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
                // The alert appears only for interactive printing; a failure during silent PDF
                // generation shows no dialog but is still logged.
                if (!generateImageOnly)
                {
                    var message = new Messages();
                    await message.Show("Erro ao gerar a NFe para impressão", true, ETypeAlert.Error, 1);
                }

                var repositoryLogApp = new RepositoryLogApp();
                // Client?.Name lets the log message still be built when the failure came from a
                // missing client.
                string indentError = $"Não foi possível gerar a NF-e do pedido {_sale.Number} - {_sale.Client?.Name}. Verifique o cadastro do cliente é necessário preencher todos os dados.";
                repositoryLogApp.Add(indentError, "Sem detalhes");
                // The printing flag is reset on the sale being printed so that a later print
                // attempt is not blocked.
                _sale.PrintingFiscalInvoice = false;
            }
        }
    }
}
