/*
 * Draws a payment receipt for a receivable release onto a fixed 576 by 700 white bitmap with
 * SkiaSharp, using the session company for the header and the release's client, amount, document
 * number and dates for the body. Drawing runs top to bottom with a running y cursor, so each
 * block's position depends on the one before it. The finished bitmap either becomes a PDF that
 * replaces the session file list or goes to the Bluetooth printer. Any exception raised along the
 * way is caught, shown as an error alert and logged, so callers never see it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using SkiaSharp;
using Xamarin.Forms;

namespace _belleno.Print
{
    /// <summary>
    /// Draws a payment receipt on a 576-pixel-wide canvas, then prints it or saves it as a PDF.
    /// </summary>
    public static class PrintAccountReceive
    {
        /// <summary>
        /// Failures surface only as an alert and a log entry, so a caller awaiting this cannot tell
        /// success from failure.
        /// </summary>
        public static async Task Print(AccountsReceivableRelease obj, bool generateImageOnly = false)
        {
            try
            {
                LoadEmbeddedResource loadEmbeddedResource = new LoadEmbeddedResource();

                // Fixed height; the receipt body ends near y 640, so content added below would be
                // clipped.
                int height = 700;
                var width = 576;
                var bitmap = new SKBitmap(width, height);
                SKPaint paint = new SKPaint();
                paint.TextSize = 26.0f;
                paint.Color = SKColors.Black;
                SKPaint paintContent = new SKPaint(new SKFont());
                paintContent.TextSize = 26.0f;
                paintContent.Color = SKColors.Black;
                SKPaint paintContent14 = new SKPaint(new SKFont());
                paintContent14.TextSize = 20.0f;
                paintContent14.Color = SKColors.Black;
                SKPaint paintContent13 = new SKPaint(new SKFont());
                paintContent13.TextSize = 18.0f;
                paintContent13.Color = SKColors.Black;
                SKPaint paintContent11 = new SKPaint(new SKFont());
                paintContent11.TextSize = 16.0f;
                paintContent11.Color = SKColors.Black;
                SKPaint paintSection = new SKPaint(new SKFont());
                paintSection.Color = SKColors.Black;
                SKPaint paintSectionRed = new SKPaint(new SKFont());
                paintSectionRed.Color = SKColors.Red;
                SKPaint paintContentWhite = new SKPaint(new SKFont());
                paintContentWhite.Color = SKColors.White;
                SKPaint paintDotted = new SKPaint(new SKFont())
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
                };

                // create the surface
                SKCanvas canvas = new SKCanvas(bitmap);

                // set the background color
                canvas.DrawColor(SKColors.White, SKBlendMode.Src);

                // A stroke width of 1 makes every rule and border a one-pixel line.
                paintSection.StrokeWidth = 1;
                // The title uses the 26-point paint and sits on baseline y 75, inside the band
                // framed by the rules at y 0 and y 130.
                canvas.DrawText("RECIBO DE PAGAMENTO ", 155, 75, paintContent);

                canvas.DrawLine(0, 0, width - 1, 0, paintSection);
                canvas.DrawLine(0, 130, width - 1, 130, paintSection);

                // The header joins the company's fantasy name, without accents, to the logged-in
                // user's formatted phone number on one line at y 160.
                canvas.DrawText(Session.Company.NameFantasy.RemoveAccents() + " - TEL. " + Session.ApplicationUser.PhoneNumber.FormatPhoneNumber(), 5, 160, paintContent13);

                // Missing fiscal fields fall back to empty text, so a blank line is drawn and the
                // fixed 25 to 30 pixel spacing below stays the same.
                canvas.DrawText(Session.Company.DocumentFormattedFiscal ?? "", 5, 185, paintContent13);

                canvas.DrawText(Session.Company.StateRegistrationFiscal ?? "", 5, 215, paintContent13);

                canvas.DrawText(Session.Company.StreetDetail ?? "", 5, 240, paintContent13);

                canvas.DrawText(Session.Company.PostalCodeFormattedFiscal ?? "", 5, 265, paintContent13);

                canvas.DrawText(Session.Company.CityStateDetail ?? "", 5, 290, paintContent13);

                // This divider at y 325 is also the starting value of the field cursor below.
                canvas.DrawLine(0, 325, 576, 325, paintSection);

                // Each line advances the cursor before drawing: 35 pixels per field, e.g. the
                // first field sits at y 360.
                var locationYSubtitle = 325;
                // obj.Client must be set, since a null client throws here and ends in the catch
                // block.
                canvas.DrawText("RECEBEMOS DA " + obj.Client.Name, 25, locationYSubtitle += 35, paintContent13);
                canvas.DrawText("CNPJ/CPF: " + obj.Client.DocumentFormatted, 25, locationYSubtitle += 35, paintContent13);
                canvas.DrawText("O VALOR: " + obj.ValueReceived.FormatBRLSign(), 25, locationYSubtitle += 35, paintContent13);
                canvas.DrawText("Nº DOCUMENTO: " + obj.NumberDocument, 25, locationYSubtitle += 35, paintContent13);
                canvas.DrawText("DATA AGENDADO: " + obj.DateScheduled.FormatDatePtBR(), 25, locationYSubtitle += 35, paintContent13);
                // Traced through the cursor, the six fields land at y 360, 395, 430, 465, 500 and
                // 535.
                canvas.DrawText("DATE RECEBIMENTO: " + obj.DateReceived.FormatDatePtBR(), 25, locationYSubtitle += 35, paintContent13);
                // The signature line is drawn 45 pixels below the last field, with the company
                // name 25 pixels under it.
                canvas.DrawLine(25, locationYSubtitle += 45, 400, locationYSubtitle, paintSection);
                // Continuing the trace, the signature line is at y 580 and the company name at y
                // 605.
                canvas.DrawText(Session.Company.NameFantasy.RemoveAccents() ?? "", 25, locationYSubtitle += 25, paintContent13);
                // The bottom rule lands at y 650, which leaves a 50-pixel blank margin inside the
                // 700-pixel bitmap.
                canvas.DrawLine(0, locationYSubtitle += 45, 575, locationYSubtitle, paintSection);

                // Side borders run down to the bottom rule, so their length follows the content.
                canvas.DrawLine(0, 0, 0, locationYSubtitle, paintSection);
                // x 575 is width minus one, the last pixel column, so the right border stays
                // visible.
                canvas.DrawLine(575, 0, 575, locationYSubtitle, paintSection);

                if (generateImageOnly)
                {
                    var serviceFile = new ServiceFile();
                    // Only the newly made PDF is left in the session file list.
                    Session.File.Clear();
                    // The full 700-pixel height is passed, so the blank margin under the bottom
                    // rule is part of the PDF page.
                    Session.File.Add(await serviceFile.SavePDF(bitmap, width, height));
                    return;
                }
                // Printing is skipped when only an image is wanted.
                await Common.Bluetooth.Print(bitmap, 512);
            }
            catch (Exception)
            {
                // The alert is awaited before the log entry is written.
                Messages messages = new Messages();
                await messages.Show("Erro ao gerar o recibo de pagamento para impressão", true, ETypeAlert.Error);

                RepositoryLogApp repositoryLogApp = new RepositoryLogApp();
                var detail = "Não foi possível gerar o recibo de pagamento para impressão. Acione o suporte.";
                // Only fixed text is logged; the caught exception's details are not recorded.
                repositoryLogApp.Add(detail, "Sem detalhes");
            }
        }
    }
}
