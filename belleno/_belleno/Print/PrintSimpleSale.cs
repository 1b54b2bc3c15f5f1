/*
 * Draws a sale slip marked "SIMPLES CONFERENCIA" onto a 576-pixel-wide RGB565 bitmap, for a given
 * sale or for Session.SaleCurrent. Before drawing, a first pass builds each item's ProductPrint
 * label and counts rows to size the bitmap. The second pass reads those labels, so the two passes
 * must run in this order. The drawing goes top to bottom: the header (with the company logo only
 * in image-only mode), the company block and the sale summary line. It continues with the client
 * block, the item table sorted by product name, the totals and the observation. The footer and,
 * for sales that are not budgets, a receipt section come last. The result is saved as a PDF into
 * Session.File or sent to the Bluetooth printer. On failure it alerts, logs the sale number and
 * client name, and clears the sale's printing flag.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.Repository;
using _belleno.Service;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.Print
{
    public static class PrintSimpleSale
    {
        /// <summary>
        /// When sale is null, Session.SaleCurrent is used. The catch block clears the flag on the
        /// sale being printed.
        /// </summary>
        public static async Task Print(Model.Commercial.Sale sale = null, bool generateImageOnly = false)
        {
            // Declared outside the try block so the catch block can name the sale and clear its
            // flag.
            var _sale = sale ?? Session.SaleCurrent;

            try
            {
                LoadEmbeddedResource loadEmbeddedResource = new LoadEmbeddedResource();

                // The pixel step used for every row, both in the height estimate and in the
                // drawing loop.
                var b = 25; // bias
                // Labels longer than this wrap onto a second line in the table.
                var d = 32; // char max / line

                // Table rows start below the column header line drawn at y 620.
                var y = 640; // Initialize position to print
                var hasExceedsChar = false;
                var totalRows = 0;
                // Budgets skip the receipt section and use a different right edge for the discount
                // line.
                var isBudget = _sale.TypeSale.IsBudget;

                _sale.Client.EnablePrinterSale();

                foreach (var item in _sale.SaleItem)
                {
                    // This label is stored on the item, and the drawing loop below reads it rather
                    // than rebuilding it.
                    item.ProductPrint = item.Product.Name + " | " + item.Product.TypeUnit;
                    hasExceedsChar = item.ProductPrint.Length > d;

                    if (hasExceedsChar)
                        totalRows += 1;

                    // A discounted item takes one extra row for its discount line.
                    if (item.PercentDiscount > 0)
                        totalRows += 2;
                    else
                        totalRows += 1;
                }

                var totalAdd = totalRows * b;

                // Example: 3 items, one with a long label and one discounted, give 3 + 1 + 1 = 5
                // rows. That is 125 pixels, so the height is 1475.
                var height = 1350 + totalAdd;
                var width = 576;

                // The color type is Rgb565 with no alpha channel, and the white fill below gives
                // it its background.
                var image = new SKBitmap(width, height, SKColorType.Rgb565, SKAlphaType.Unknown);

                var paintInfo = new SKPaint
                {
                    TextSize = 26,
                    Color = SKColors.Black
                };

                var paintTitle = new SKPaint(new SKFont())
                {
                    TextSize = 26,
                    Color = SKColors.Black
                };
                var paintDetail = new SKPaint(new SKFont())
                {
                    TextSize = 20,
                    Color = SKColors.Black
                };
                var paintContent = new SKPaint(new SKFont())
                {
                    TextSize = 18,
                    Color = SKColors.Black
                };
                var paintConformtiy = new SKPaint(new SKFont())
                {
                    TextSize = 16,
                    Color = SKColors.Black
                };
                var paintLine = new SKPaint(new SKFont())
                {
                    Color = SKColors.Black
                };
                var paintLineRed = new SKPaint(new SKFont())
                {
                    Color = SKColors.Red
                };
                var paintLogo = new SKPaint(new SKFont())
                {
                    Color = SKColors.White
                };
                var paintTracejado = new SKPaint(new SKFont())
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
                };

                var canvas = new SKCanvas(image);

                canvas.DrawColor(SKColors.White, SKBlendMode.Src);
                paintLine.StrokeWidth = 1;

                // An error in decoding the logo or drawing the header is swallowed, so the rest of
                // the slip still draws, just without those header lines.
                try
                {
                    // With the logo, which is resized to 120 by 120 at (5,5), the header text
                    // moves right to clear it. Printed output never carries the logo.
                    if (Session.Company.HasPhoto && generateImageOnly)
                    {
                        SKBitmap af = SKBitmap.Decode(Session.Company.Photo);
                        SKBitmap resizedBitmap = af.Resize(new SKImageInfo(120, 120), SKFilterQuality.High);

                        canvas.DrawBitmap(resizedBitmap, 5, 5, paintLogo);

                        canvas.DrawText(_sale.TypeSale.Name, 300, 50, paintInfo);
                        canvas.DrawText("SIMPLES CONFERENCIA", 220, 75, paintTitle);
                        canvas.DrawText("SEM VALOR FISCAL", 245, 100, paintTitle);
                    }
                    else
                    {
                        canvas.DrawText(_sale.TypeSale.Name, 235, 50, paintInfo);
                        canvas.DrawText("SIMPLES CONFERENCIA", 150, 75, paintTitle);
                        canvas.DrawText("SEM VALOR FISCAL", 175, 100, paintTitle);
                    }
                }
                catch (Exception)
                {
                }

                canvas.DrawLine(0, 0, 575, 0, paintLine);
                canvas.DrawLine(0, 130, 576, 130, paintLine);

                canvas.DrawText(Session.Company.NameFantasy.RemoveAccents() + " - TEL. " + Session.ApplicationUser.PhoneNumber.FormatPhoneNumber(), 5, 160, paintContent);
                canvas.DrawText(Session.Company.DocumentFormattedFiscal ?? "", 5, 185, paintContent);
                canvas.DrawText(Session.Company.StateRegistrationFiscal ?? "", 5, 215, paintContent);
                canvas.DrawText(Session.Company.StreetDetail ?? "", 5, 240, paintContent);
                canvas.DrawText(Session.Company.PostalCodeFormattedFiscal ?? "", 5, 265, paintContent);
                canvas.DrawText(Session.Company.CityStateDetail ?? "", 5, 290, paintContent);

                canvas.DrawLine(0, 315, 576, 315, paintLine);

                canvas.DrawText($"{_sale.TypeSale.Name} Nº {_sale.Number} {_sale.CreatedAt.FormatDatePtBR(false)} {_sale.ValueFinalSaleWithDiscount.FormatBRLSign()}", 5, 347, paintTitle);

                canvas.DrawLine(0, 365, 576, 365, paintLine);

                // For a legal entity the fantasy name is shown instead of the registered name.
                var clientNamr = _sale.Client.Name.RemoveAccents().ToUpper();

                if (_sale.Client.ClientType == EClientType.LegalEntity)
                    clientNamr = _sale.Client.NameFantasy.RemoveAccents().ToUpper();

                canvas.DrawText(clientNamr + " - TEL. " + _sale.Client.PhoneNumberToPrint.FormatPhoneNumber(), 5, 388, paintContent);
                canvas.DrawText(_sale.Client.Document.FormatDocumentFiscal() ?? "", 5, 413, paintContent);
                canvas.DrawText((_sale.Client.StateRegistrationFiscal.ToUpper() ?? ""), 5, 438, paintContent);
                canvas.DrawText((_sale.Client.StreetFiscal.ToUpper() ?? ""), 5, 463, paintContent);
                canvas.DrawText(_sale.Client.PostalCodeFormattedFiscal ?? "", 5, 488, paintContent);
                canvas.DrawText(_sale.Client.CityStateFiscal ?? "", 5, 513, paintContent);
                canvas.DrawText(_sale.Client.Reference ?? "", 5, 538, paintContent);
                canvas.DrawText(_sale.Client.Complement ?? "", 5, 563, paintContent);
                canvas.DrawLine(0, 540, 576, 540, paintLine);
                canvas.DrawText("ITEM", 260, 570, paintContent);
                canvas.DrawLine(0, 590, 576, 590, paintLine);
                canvas.DrawText("ITEM", 5, 615, paintContent);
                canvas.DrawText("QTD", 358, 615, paintContent);
                canvas.DrawText("VALOR", 410, 615, paintContent);
                canvas.DrawText("TOTAL R$", 490, 615, paintContent);
                canvas.DrawLine(0, 620, 576, 620, paintLine);

                foreach (var item in _sale.SaleItem.OrderBy(ew => ew.Product.Name))
                {
                    hasExceedsChar = item.ProductPrint.Length > d;
                    // A label longer than d is split. For example, a 40-character label shows its
                    // first 32 characters on the item line and its last 8 on a continuation line
                    // at x 5.
                    var limit = item.ProductPrint.Length > d ? d : item.ProductPrint.Length;

                    // Left padding to 8 characters lines up shorter totals on the right of the
                    // column.
                    var total = item.PriceSoldWithDiscount.FormatBRLNoSign().PadLeft(8, ' ');
                    // Fractioned products show a formatted decimal quantity, and all others show a
                    // whole number.
                    var qty = item.Product.IsFractioned ? item.Quantity.FormatBRLNoSign() : item.Quantity.ToInt().ToString();

                    canvas.DrawText(item.ProductPrint.Substring(0, limit).RemoveAccents().ToUpper() ?? "", 2, y, paintContent);
                    canvas.DrawText(qty ?? "", 360, y, paintContent);
                    canvas.DrawText(item.PriceSold.FormatBRLNoSign() ?? "", 412, y, paintContent);
                    canvas.DrawText(total ?? "", 495, y, paintContent);

                    if (hasExceedsChar)
                    {
                        // The continuation line moves y down one extra row, matching the extra row
                        // counted for long labels.
                        y += b;
                        canvas.DrawText(item.ProductPrint.Substring(d, item.ProductPrint.Length - d).RemoveAccents() ?? "", 5, y, paintContent);
                    }

                    y += b;

                    if (item.PercentDiscount > 0)
                    {
                        // When IsPercentDiscount is false the discount is a currency amount; when
                        // it is true, it shows as a number followed by "%".
                        var desconto = !item.IsPercentDiscount ? item.PercentDiscount.FormatBRLSign() ?? "" : item.PercentDiscount.FormatBRLNoSign() + " %";

                        canvas.DrawText(" - Desconto: " + desconto, 5, y, paintContent);
                        y += b;
                    }
                }

                var cond = _sale.PaymentCondition == null ? "" : " - " + _sale.PaymentCondition.Name;

                // The column dividers run from the header band down to the final y, which is known
                // only after the loop.
                canvas.DrawLine(356, 590, 356, y, paintLine);
                canvas.DrawLine(408, 590, 408, y, paintLine);
                canvas.DrawLine(488, 590, 488, y, paintLine);

                canvas.DrawLine(0, y, 576, y, paintLine);

                var condPayment = _sale.TypeSale.SalesInvoice ? _sale.TypeSale.Name : _sale.FormPayment.Name + cond;
                var percDiscount = _sale.IsPercentDiscount ? _sale.PercentDiscount.FormatPercentagemSign() : _sale.PercentDiscount.FormatBRLSign();

                var _total = "VALOR TOTAL: " + _sale.ValueFinalSale.FormatBRLSign();
                var _desconto = "DESCONTO SOBRE O " + _sale.TypeSale.Name + ": " + percDiscount;
                var _taxa = "TAXA DE ENTREGA / FRETE: " + _sale.ValueTaxDelivery.FormatBRLSign();
                var _final = "VALOR FINAL C/ DESCONTO: " + _sale.ValueFinalSaleWithDiscount.FormatBRLSign();
                var _itens = $"TOTAL DE ITENS: {_sale.SaleItem.Sum(ew => ew.Quantity)}";
                var _pag = "PAGAMENTO: " + _sale.FormPayment.Name + " " + cond;
                var _obsrv = string.IsNullOrEmpty(_sale.Observation) ? "*** SEM OBSERVAÇÕES ***" : "*** " + _sale.Observation.ToUpper() + " ***";
                // The right edge for the discount line: 552 for budgets and 570 otherwise.
                var adj = isBudget ? 552 : 570;

                // This right-aligns the text roughly, assuming about 10 pixels per character. A
                // 20-character line starts at x 376. Each y += 25 moves down before drawing.
                canvas.DrawText(_total, 576 - (_total.Length * 10), y += 25, paintContent);
                canvas.DrawText(_final, 576 - (_final.Length * 10), y += 25, paintContent);
                canvas.DrawText(_taxa, 580 - (_taxa.Length * 10), y += 25, paintContent);
                canvas.DrawText(_desconto, adj - (_desconto.Length * 10), y += 25, paintContent);
                canvas.DrawText(_itens, 576 - (_itens.Length * 10), y += 25, paintContent);
                canvas.DrawText(_pag, 565 - (_pag.Length * 10), y += 25, paintContent);
                // The larger step leaves a gap between the totals and the observation block.
                canvas.DrawText("OBSERVAÇÃOES DO " + _sale.TypeSale.Name + ":", 5, y += 75, paintContent);
                canvas.DrawText(_obsrv, 5, y += 25, paintContent);
                y += 25;

                canvas.DrawLine(0, y, 576, y, paintLine);

                canvas.DrawLine(0, 0, 0, y, paintLine);
                canvas.DrawLine(575, 0, 575, y, paintLine);

                canvas.DrawText("GERADO EM  " + DateTime.Now.FormatDatePtBR(true), 5, y += 25, paintContent);

                // Only users with the salesman profile get a seller line, so the footer can be one
                // line shorter.
                if (Session.ApplicationUser.Profile == EProfile.Salesman)
                    canvas.DrawText("VENDEDOR: " + Session.ApplicationUser.FullName.RemoveAccents().ToUpper(), 5, y += 25, paintContent);

                canvas.DrawText("APLICATIVO BELLENO - WHATS (00) 9 0000-0000", 35, y += 25, paintContent);

                y += 25;

                if (!isBudget)
                {
                    // The dashed line separates the receipt from the slip. The receipt's side
                    // borders are drawn ahead of time from y + 25 to y + 280.
                    canvas.DrawLine(0, y, 576, y, paintTracejado);
                    y += 25;
                    canvas.DrawLine(0, y + 25, 0, y + 280, paintLine);
                    canvas.DrawLine(575, y + 25, 575, y + 280, paintLine);
                    y += 25;
                    canvas.DrawLine(0, y, 576, y, paintLine);
                    y += 25;
                    canvas.DrawText("RECIBO", 245, y + 10, paintContent);
                    y += 25;
                    canvas.DrawLine(0, y, 576, y, paintLine);

                    canvas.DrawText("CONFIRMO QUE RECEBI OS PRODUTOS", 25, y += 25, paintContent);
                    canvas.DrawText("DA EMPRESA: " + Session.Company.NameFantasy.RemoveAccents(), 25, y += 25, paintContent);
                    canvas.DrawText(Session.Company.DocumentFormattedFiscal ?? "", 25, y += 25, paintContent);
                    canvas.DrawText($"PEDIDO Nº {_sale.Number} - {_sale.CreatedAt.FormatDatePtBR(false)} VALOR FINAL: {_sale.ValueFinalSaleWithDiscount.FormatBRLSign()}", 25, y += 25, paintContent);
                    canvas.DrawText("PAGAMENTO: " + _sale.FormPayment.Name + " " + cond, 25, y += 25, paintContent);
                    y += 25;
                    canvas.DrawLine(25, y, 551, y, paintLine);
                    canvas.DrawText("CLIENTE: " + _sale.Client.Name.RemoveAccents().ToUpper(), 25, y += 25, paintContent);
                    y += 25;
                    canvas.DrawLine(0, y, 576, y, paintLine);
                }

                // In image-only mode, Session.File is cleared so it holds just this PDF, and the
                // method returns before printing.
                if (generateImageOnly)
                {
                    ServiceFile serviceFile = new ServiceFile();
                    Session.File.Clear();
                    Session.File.Add(await serviceFile.SavePDF(image, width, height));

                    return;
                }

                await Bluetooth.Print(image, 512);
            }
            catch (Exception ex)
            {
                Messages messages = new Messages();

                await messages.Show("Erro ao gerar o pedido para impressão", true, ETypeAlert.Error, 1, false, false);

                var log = new RepositoryLogApp();

                var obs = $"Não foi possível gerar o pedido  {_sale.Number} - {_sale.Client.Name} para impressão. Verifique o cadastro do cliente, cadastro dos produtos do pedido.";

                log.Add(obs, "Sem detalhes");

                // The printing flag is cleared on the sale that was being printed, which may not
                // be Session.SaleCurrent.
                _sale.PrintingSimpleSale = false;
            }
        }
    }
}
