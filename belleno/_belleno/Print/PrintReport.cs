/*
 * Draws a load report from the grouped data in Session.Report onto a 576-pixel-wide SkiaSharp
 * bitmap. It then either saves the bitmap as a PDF into Session.File or sends it to the Bluetooth
 * printer. The bitmap height is fixed before any drawing by a first pass over the groups, and a
 * second pass then draws each group header with its quantity total and its rows. The subtitle,
 * column label, seller and period are taken from the first group only. Any exception shows an
 * error alert, writes a log entry and clears the printing flag on the current sale, if there is
 * one.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using _belleno.Service;
using SkiaSharp;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.Print
{
    public class PrintReport
    {
        public async Task PrintFreight(bool generateImageOnly = false)
        {
            try
            {
                var report = Session.Report;
                // Vertical step in pixels. The same value sizes the bitmap in the first pass and
                // advances the drawing position in the second pass, so both passes stay in step.
                var b = 25; // bias
                // A header longer than this adds one row to the height estimate. Row texts longer
                // than this are cut to this many characters when drawn.
                var d = 29; // char max / line

                // This starting value is replaced by 250 before the group loop, so only that later
                // value decides where the rows begin.
                var y = 200; // Initialize position to print
                var hasExceedsChar = false;
                var totalRows = 0;

                foreach (var group in report)
                {
                    // The flag is overwritten on every group, so it only ever reflects the group
                    // being counted.
                    hasExceedsChar = group.Header1.Length > d;

                    if (hasExceedsChar)
                        totalRows += 1;

                    // One extra row of height per group, plus one more when its header is longer
                    // than d characters, plus one per detail row drawn later.
                    totalRows += 1;
                    totalRows += group.Count();
                }

                var totalAdd = totalRows * b;

                // Example: 10 groups with 2 long headers and no detail rows give 12 rows,
                // 12 * 25 = 300, so height = 1650.
                var height = 1350 + totalAdd;
                var width = 576;

                var image = new SKBitmap(width, height);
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
                SKPaint paintTracejado = new SKPaint(new SKFont())
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
                };

                var canvas = new SKCanvas(image);

                // Filling with the Src blend mode replaces every pixel with white, so the blank
                // bitmap gets a solid background before the black text goes on.
                canvas.DrawColor(SKColors.White, SKBlendMode.Src);
                paintLine.StrokeWidth = 1;
                canvas.DrawLine(0, 0, 575, 0, paintLine);

                canvas.DrawText("CARGA", 235, 50, paintInfo);
                canvas.DrawText("RELATÓRIO DE CARGA", 150, 75, paintTitle);

                // The seller and period are printed once for the whole report, and they come from
                // this first group.
                var firstGroup = report.FirstOrDefault();

                // The report type picks both the subtitle and the label of the first column.
                if (firstGroup.TypeReport == ETypeReport.FreightProduct)
                {
                    canvas.DrawText("AGRUPADO POR PRODUTO", 175, 100, paintContent);
                    canvas.DrawText("PRODUTO", 5, 205, paintContent);
                }
                else
                {
                    canvas.DrawText("AGRUPADO POR CLIENTE", 175, 100, paintContent);
                    canvas.DrawText("CLIENTE", 5, 205, paintContent);
                }

                canvas.DrawText("VENDEDOR: " + firstGroup.Header3, 125, 125, paintContent);
                canvas.DrawText("PERÍODO: " + firstGroup.Period, 125, 150, paintContent);

                // These two lines frame the column header band between y 175 and y 225, and the
                // rows start below it at y 250.
                canvas.DrawLine(0, 175, 576, 175, paintLine);
                canvas.DrawText("QTD", 500, 205, paintContent);

                canvas.DrawLine(0, 225, 576, 225, paintLine);

                y = 250;

                foreach (var group in Session.Report)
                {
                    var groupHeader = group.FirstOrDefault();
                    // Only the items that share the first item's Header1 are drawn and summed. For
                    // example, ItemGroup2 values "3" and "5" give a group total of 8.
                    var rows = group.Where(ew => ew.Header1 == groupHeader.Header1);
                    var total = rows.Sum(ew => ew.ItemGroup2.ToInt());

                    canvas.DrawText(groupHeader.Header1.ToUpper(), 5, y, paintContent);
                    canvas.DrawText($"{total}", 500, y, paintContent);

                    y += b;

                    foreach (var row in rows)
                    {
                        hasExceedsChar = row.ItemGroup1.Length > d;
                        // The limit is the smaller of the text length and d. A 40-character text
                        // shows its first 29 characters, and the rest is not drawn.
                        var limit = row.ItemGroup1.Length > d ? d : row.ItemGroup1.Length;

                        canvas.DrawText(row.ItemGroup1.Substring(0, limit).RemoveAccents().ToUpper() ?? "", 15, y, paintContent);
                        canvas.DrawText(row.ItemGroup2 ?? "", 500, y, paintContent);

                        y += b;
                    }
                }

                // Bottom padding, so the last row does not touch the closing border.
                y += 25;

                // The outer borders and the column divider at x 480 are drawn only now, because
                // their length depends on the final y reached by the rows.
                canvas.DrawLine(0, 0, 0, y, paintLine);
                canvas.DrawLine(575, 0, 575, y, paintLine);

                canvas.DrawLine(480, 175, 480, y, paintLine);
                canvas.DrawLine(0, y, 576, y, paintLine);

                // Each y += 25 inside a call moves down before the text is drawn, so the footer
                // lines stack 25 pixels apart.
                canvas.DrawText("GERADO EM  " + DateTime.Now.FormatDatePtBR(true), 5, y += 25, paintContent);
                canvas.DrawText("APLICATIVO BELLENO - WHATS (00) 9 0000-0000", 35, y += 25, paintContent);
                y += 25;

                canvas.DrawLine(0, y, 576, y, paintTracejado);

                // In image-only mode, Session.File is cleared so it holds just this PDF, and the
                // method returns without printing.
                if (generateImageOnly)
                {
                    ServiceFile serviceFile = new ServiceFile();
                    Session.File.Clear();
                    Session.File.Add(await serviceFile.SavePDF(image, width, height));

                    return;
                }

                await Bluetooth.Print(image, 256);
            }
            catch (Exception ex)
            {
                // Any failure above, including one in the PDF or Bluetooth call, ends here instead
                // of reaching the caller.
                Messages messages = new Messages();

                await messages.Show("Erro ao gerar o pedido para impressão", true, ETypeAlert.Error, 1, false, false);

                var log = new Repository.RepositoryLogApp();

                var obs = "Não foi possível gerar o relatório de carga para impressão. Verifique os filtros e tente novamente.";

                log.Add(obs, "Sem detalhes");

                // The report shares the flag used by the sale slip and clears it on failure; outside a sale
                // there is no current sale to clear.
                if (Session.SaleCurrent != null)
                    Session.SaleCurrent.PrintingSimpleSale = false;
            }
        }
    }
}
