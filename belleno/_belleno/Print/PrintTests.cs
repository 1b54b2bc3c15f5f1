/*
 * Builds sample print jobs for a printer reached through Bluetooth.Print and sends them. One job
 * is a plain byte stream made from text and control constants; the other three are SkiaSharp
 * bitmaps 576 pixels wide, drawn with fixed pixel coordinates and hard-coded sample content. Each
 * public method calls one private builder and awaits the send, so the job is fully built before
 * printing starts. The builders share no state: each creates its own font, paints, bitmap and
 * canvas. The methods can therefore be called in any order. The bank slip builder rotates its
 * canvas to lay most of the page lengthwise.
 */
using System;
using System.Threading.Tasks;
using _belleno.Common;
using SkiaSharp;
using System.Text;
using static SkiaSharp.SKColorType;
using static SkiaSharp.SKFilterQuality;
using _belleno.Custom;
using static SkiaSharp.SKBlendMode;
using static SkiaSharp.SKPaintStyle;
using static _belleno.Common.Session;
using _belleno.ManagmentBankSlip;
using System.Runtime.CompilerServices;
using static _belleno.Common.Enums;

namespace _belleno.Print
{

 
    /// <summary>
    /// Has no fields. Nothing carries over between calls, so repeated or concurrent calls each draw
    /// from scratch.
    /// </summary>
    public static class PrintTests
    {
        /// <summary>
        /// Sends the text-only connectivity page. Nothing here catches exceptions, so a failure in
        /// building the bytes or in Bluetooth.Print reaches the awaiting caller.
        /// </summary>
        public static async Task PrintTestConnect()
        {

            byte[] toPrint = null;
            toPrint = testPrintConnect();

            // The second argument differs per job: 512 here and for the two bitmap jobs, 256 for
            // the bank slip.
            await Bluetooth.Print(toPrint, 512);
        }

        /// <summary>
        /// Passes an SKBitmap instead of a byte array, so Bluetooth.Print accepts bitmaps as well
        /// as raw bytes.
        /// </summary>
        public static async Task PrintSimpleSale()
        {
            await Bluetooth.Print(testPrintSimpleSale(), 512);
        }

        public static async Task PrintFiscalInvoice()
        {
            await Bluetooth.Print(testPrintFiscalInvoice(), 512);
        }

        public static async Task PrintBankSlip()
        {
            // The argument is 15 only when InchesBluetooth equals ImpressaoEm3Polegadas; any other
            // setting passes 0. The ternary chooses the value before the single builder call.
            var print = ParametersMobile.InchesBluetooth == EPolegasImpressoraBluetooth.ImpressaoEm3Polegadas ? testPrintBankSlip(15) : testPrintBankSlip(0);
            
            // Uses 256 as the second argument, where the other jobs use 512.
            await Bluetooth.Print(print, 256);
           
        }
        #region tests exemples
        /// <summary>
        /// Concatenates control constants and one line of text into a string, then encodes it.
        /// Appends run in order, so each constant affects only the text written after it.
        /// </summary>
        private static byte[] testPrintConnect()
        {

            var builder = new StringBuilder();
            // Emitted first, before any line feed, so it precedes every other byte in the stream.
            builder.Append(ASCII.DECIMAL.INICIA_IMPRESSSAO);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            // The centering constant is appended right before the message so that it applies to
            // the text.
            builder.Append(ASCII.DECIMAL.CENTRALIZADO);
            // Interpolating a string literal yields that same literal unchanged.
            builder.Append($"{"*** CONECTIVIDADE OK ****"}");

            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);
            builder.Append(ASCII.DECIMAL.NOVA_LINHA);

            byte[] toPrint = null;
            // The text is ASCII, so UTF-8 gives one byte per character. Any non-ASCII character in
            // a constant or in the text would turn into several bytes.
            toPrint = Encoding.UTF8.GetBytes(builder.ToString());

            return toPrint;
        }



        /// <summary>
        /// Draws an order-confirmation page and a detachable receipt on a 576 x 1800 bitmap. The
        /// canvas draws straight into the bitmap's pixels, so returning the bitmap returns the
        /// finished image.
        /// </summary>
        private static SKBitmap testPrintSimpleSale()
        {
           
            var loadEmbedded = new LoadEmbeddedResource();

            // A single typeface is loaded once and shared by every text paint below.
            var font = loadEmbedded.LoadFont("Oxygen-Regular");


            int height = 1800;
            int width = 576;

            // Rgb565 stores 16 bits per pixel and no alpha channel, so every pixel drawn ends up
            // opaque.
            SKBitmap bitmap = new SKBitmap(width, height, Rgb565, SKAlphaType.Unknown);

            SKPaint fontTitle = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 26f,
                Color = SKColors.Black
            };

            SKPaint fontDefault = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 20f,
                Color = SKColors.Black
            };

            SKPaint fontSmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 18f,
                Color = SKColors.Black,
            };

            SKPaint fontVerySmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 14f,
                Color = SKColors.Black
            };

            // No TextSize is set here. In this method the paint is only used for rules and
            // borders, with StrokeWidth set to 1 further down.
            SKPaint fontNormal = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.Black,

            };

            SKPaint fontImportant = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.Red
            };

            // Used as the paint argument when drawing bitmaps, for the logo.
            SKPaint paintWhite = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.White

            };


            // Stroke paint with a 2-pixel width that alternates 7 pixels drawn and 7 skipped,
            // starting at phase 0. It draws the cut line above the receipt.
            var paintPathEffect = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 2,
                PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
            };


            var canvas = new SKCanvas(bitmap);

            // Src overwrites every pixel with white instead of blending. This clears whatever the
            // new bitmap's memory held before anything else is drawn.
            canvas.DrawColor(SKColors.White, Src);

            fontNormal.StrokeWidth = 1;

            // Left and right borders sit at x 0 and 575, the first and last columns of a 576-wide
            // bitmap, and run down to 1185, where the product table closes.
            canvas.DrawLine(0, 0, 0, 1185, fontNormal);
            canvas.DrawLine(575, 0, 575, 1185, fontNormal);
            canvas.DrawLine(0, 0, 575, 0, fontNormal);

            // The DrawText y value is the text baseline, so glyphs extend upward from 50.
            canvas.DrawText("PEDIDO", 325, 50, fontTitle);

            var logo = loadEmbedded.LoadImage("Logo360");
            // Resizes to exactly 120x120 whatever the source proportions are. Drawn at y 5, the
            // logo ends at 125, just above the rule at 130.
            var thumbLogo = logo.Resize(new SKImageInfo(120, 120), High);

            canvas.DrawBitmap(thumbLogo, 50, 5, paintWhite);

            //Title
            canvas.DrawText("SIMPLES CONFERENCIA", 270, 75, fontSmall);

            //Subtitle
            canvas.DrawText("SEM VALOR FISCAL", 295, 100, fontSmall);

            // Draw header company
            canvas.DrawLine(0, 130, 576, 130, fontNormal);
            // Sample company lines, mostly 25 pixels apart, between the rules at 130 and 315.
            canvas.DrawText("SUA EMPRESA AQUI", 5, 160, fontSmall);
            canvas.DrawText("CNPJ: 99.999.999/9999-99", 5, 185, fontSmall);
            canvas.DrawText("IE: 123456789-99", 5, 215, fontSmall);
            canvas.DrawText("RUA DOS SISTEMAS, 321", 5, 240, fontSmall);
            canvas.DrawText("CEP 83000-000", 5, 265, fontSmall);
            canvas.DrawText("VALE DO PINHAO - CURITIBA - PR", 5, 290, fontSmall);

            // Draw header client
            canvas.DrawLine(0, 315, 576, 315, fontNormal);
            // The client block follows the same layout between the rules at 315 and 540.
            canvas.DrawText("CLIENTE", 240, 345, fontSmall);
            canvas.DrawLine(0, 365, 576, 365, fontNormal);
            canvas.DrawText("SEU CLIENTE AQUI", 5, 390, fontSmall);
            canvas.DrawText("CNPJ/CPF: 99.999.999-99", 5, 415, fontSmall);
            canvas.DrawText("IE: ISENTO", 5, 440, fontSmall);
            canvas.DrawText("RUA DOS CLIENTES, 123", 5, 465, fontSmall);
            canvas.DrawText("CEP 81000-321", 5, 490, fontSmall);
            canvas.DrawText("CENTRO - CURITIBA - PR", 5, 515, fontSmall);

            // Draw itens header
            canvas.DrawLine(0, 540, 576, 540, fontNormal);
            canvas.DrawText("PRODUTOS", 230, 570, fontSmall);
            canvas.DrawLine(0, 590, 576, 590, fontNormal);
            // Each column header sits about 2 pixels right of its divider line (305, 333, 408,
            // 448, 488), and item values follow the same offsets.
            canvas.DrawText("ITEM", 5, 615, fontSmall);
            canvas.DrawText("UN", 307, 615, fontSmall);
            canvas.DrawText("VALOR", 335, 615, fontSmall);
            canvas.DrawText("QTD", 410, 615, fontSmall);
            canvas.DrawText("D.%", 450, 615, fontSmall);
            canvas.DrawText("TOTAL", 490, 615, fontSmall);
            canvas.DrawLine(0, 620, 576, 620, fontNormal);

            // Column dividers run from the table header rule at 590 down to 1185.
            canvas.DrawLine(305, 590, 306, 1185, fontNormal);
            canvas.DrawLine(333, 590, 334, 1185, fontNormal);
            canvas.DrawLine(408, 590, 408, 1185, fontNormal);
            canvas.DrawLine(448, 590, 448, 1185, fontNormal);
            canvas.DrawLine(488, 590, 488, 1185, fontNormal);


            // Draw itens

            int qtd_itens = 15;
            int espacamento = 25;
            // Despite its name, x holds the vertical baseline of each item row. The first row is
            // at 640, just below the header rule at 620.
            int x = 640;

            // Fifteen rows at 25-pixel spacing put the last baseline at 640 + 14*25 = 990, well
            // inside the table that ends at 1185.
            for (int i = 1; i <= qtd_itens; i++)
            {
                canvas.DrawText($"PRODUTO DETALHADO YXZ ZYZ {i}", 5, x, fontSmall);
                canvas.DrawText($"GR", 308, x, fontSmall);
                // A double formatted with the current culture: for i = 2 it prints 18.44, or 18,44
                // under a comma-decimal culture.
                canvas.DrawText($"{i * 9.22}", 337, x, fontSmall);
                // This is string concatenation, not multiplication: i = 12 prints "129". The same
                // holds for the discount column on the next line.
                canvas.DrawText($"{i }9", 412, x, fontSmall);
                canvas.DrawText($"{i }0", 452, x, fontSmall);
                // Also culture-formatted. For i = 1 it prints 599.3, because default double
                // formatting drops the trailing zero.
                canvas.DrawText($"{i * 599.30}", 492, x, fontSmall);
                x += espacamento;
            }

            // This bottom rule meets the ends of the side borders and dividers at 1185, closing
            // the table.
            canvas.DrawLine(0, 1185, 576, 1185, fontNormal);
            // Footer credit set in the 14-point paint below the table.
            canvas.DrawText("PEDIDO GERADO PELO BELLENO - WHATS (00) 9 0000-0000", 130, 1210, fontVerySmall);


            // Draw footer recibo

            canvas.DrawLine(0, 1305, 576, 1305, paintPathEffect);

            // The receipt box spans 1415 to 1700, below the dashed cut line at 1305. The bitmap's
            // 1800 height leaves 100 blank pixels under it.
            canvas.DrawLine(0, 1415, 0, 1700, fontNormal);
            canvas.DrawLine(575, 1415, 575, 1700, fontNormal);
            canvas.DrawLine(0, 1415, 576, 1415, fontNormal);
            canvas.DrawText("RECIBO", 240, 1440, fontSmall);
            canvas.DrawLine(0, 1450, 576, 1450, fontNormal);

            canvas.DrawText("CONFIRMO QUE RECEBI OS PRODUTOS",25 , 1500, fontSmall);
            canvas.DrawText("PELA EMPRESA: SUA EMPRESA AQUI", 25, 1525, fontSmall);
            canvas.DrawText("CNPJ: 99.999.999/9999-99", 25, 1550, fontSmall);


            // The signature line sits 20 pixels above the name and timestamp baseline.
            canvas.DrawLine(25, 1660, 551, 1660, fontNormal);
            // Uses the device's local clock, formatted day/month/two-digit year with 24-hour time.
            canvas.DrawText($"SEU CLIENTE AQUI -  {DateTime.Now.ToString("dd/MM/yy HH:mm")}", 25, 1680, fontSmall);

            canvas.DrawLine(0, 1700, 576, 1700, fontNormal);
           

            // Returns the bitmap to the caller, which passes it to Bluetooth.Print.
            return bitmap;

        }


        /// <summary>
        /// Draws a simplified invoice page, a fixed sample with a Code 128 barcode and a receipt,
        /// on a 576 x 2000 bitmap. It follows the same paint set and drawing order as the sale
        /// page.
        /// </summary>
        private static SKBitmap testPrintFiscalInvoice()
        {

            var loadEmbedded = new LoadEmbeddedResource();
            var font = loadEmbedded.LoadFont("Oxygen-Regular");


            int height = 2000;
            int width = 576;

            // Same opaque 16-bit format as the sale page.
            SKBitmap bitmap = new SKBitmap(width, height, Rgb565, SKAlphaType.Unknown);

            SKPaint fontTitle = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 26f,
                Color = SKColors.Black
            };

            SKPaint fontDefault = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 20f,
                Color = SKColors.Black
            };

            SKPaint fontSmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 18f,
                Color = SKColors.Black,
            };

            SKPaint fontVerySmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 14f,
                Color = SKColors.Black
            };

            SKPaint fontNormal = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.Black,

            };

            SKPaint fontImportant = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.Red
            };

            SKPaint paintWhite = new SKPaint(new SKFont { Typeface = font })
            {
                Color = SKColors.White

            };


            var paintPathEffect = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 2,
                PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
            };


            var canvas = new SKCanvas(bitmap);

            // Clears the bitmap to white before the barcode and rules are drawn over it.
            canvas.DrawColor(SKColors.White, Src);

            fontNormal.StrokeWidth = 1;


            // Placed at y 325, inside the band between the rules at 315 and 460.
            canvas.DrawBitmap(GenerateBarcode.Generate128("41191006129439000103550010000057371733122324"), 0, 325, paintWhite);

            // Shows the same 44 digits encoded above, split into eleven groups of four for
            // reading.
            canvas.DrawText("4119 1006 1294 3900 0103 5500 1000 0057 3717 3312 2324", 10, 450, fontDefault);

            // Side borders run to 1405, where the invoice body ends above the footer credit.
            canvas.DrawLine(0, 0, 0, 1405, fontNormal); // Left
            canvas.DrawLine(575, 0, 575, 1405, fontNormal); //Right
            canvas.DrawLine(0, 0, 575, 0, fontNormal); // Top
            // Separates the tax values above from the protocol text below.
            canvas.DrawLine(0, 1300, 575, 1300, fontNormal);

            canvas.DrawText("DANFE SIMPLIFICADA", 240, 50, fontTitle);

            var logo = loadEmbedded.LoadImage("FiscalInvoice");
            var thumbLogo = logo.Resize(new SKImageInfo(120, 120), High);

            canvas.DrawBitmap(thumbLogo, 50, 5, paintWhite);

            //Title
            canvas.DrawText("DOCUMENTO AUXILIAR", 270, 75, fontSmall);

            //Subtitle
            canvas.DrawText("DA NOTA FISCAL ELETRONICA", 245, 100, fontSmall);

            // Draw header company
            canvas.DrawLine(0, 130, 576, 130, fontNormal);
            // Vertical divider that splits the company block from the document data drawn at x
            // 350.
            canvas.DrawLine(345, 135, 345, 315, fontNormal);

            canvas.DrawText("SUA EMPRESA AQUI", 5, 160, fontSmall);
            canvas.DrawText("CNPJ: 99.999.999/9999-99", 5, 185, fontSmall);
            canvas.DrawText("IE: 123456789-99", 5, 215, fontSmall);
            canvas.DrawText("RUA DOS SISTEMAS, 321", 5, 240, fontSmall);
            canvas.DrawText("CEP 83000-000", 5, 265, fontSmall);
            canvas.DrawText("VALE DO PINHAO - CURITIBA - PR", 5, 290, fontSmall);

            // Document data column, just right of the divider at 345.
            canvas.DrawText("NFe: 000000188", 350, 170, fontSmall);
            canvas.DrawText("SERIE: 001", 350, 210, fontSmall);
            canvas.DrawText("OPERACAO: SAIDA", 350, 250, fontSmall);
            canvas.DrawText("EMISSAO: 01/01/19 14:01", 350, 285, fontSmall);



            // Draw header client
            canvas.DrawLine(0, 315, 576, 315, fontNormal);
            // Closes the barcode band. The recipient header follows it.
            canvas.DrawLine(0, 460, 576, 460, fontNormal);

            canvas.DrawText("DESTINATARIO", 210, 490, fontSmall);
            canvas.DrawLine(0, 510, 576, 510, fontNormal);
            canvas.DrawText("SEU CLIENTE AQUI", 5, 535, fontSmall);
            canvas.DrawText("CNPJ/CPF: 123.456.789-00", 5, 560, fontSmall);
            canvas.DrawText("IE: ISENTO", 5, 585, fontSmall);
            canvas.DrawText("RUA DOS CLIENTES, 123", 5, 610, fontSmall);
            canvas.DrawText("CEP 81000-123", 5, 635, fontSmall);
            canvas.DrawText("CENTRO - CURITIBA - PR", 5, 660, fontSmall);

            // Draw itens header
            canvas.DrawLine(0, 680, 576, 680, fontNormal);
            canvas.DrawText("PRODUTOS", 230, 715, fontSmall);
            canvas.DrawLine(0, 735, 576, 735, fontNormal);
            canvas.DrawText("ITEM", 5, 765, fontSmall);
            canvas.DrawText("UN", 307, 765, fontSmall);
            canvas.DrawText("VALOR", 335, 765, fontSmall);
            canvas.DrawText("QTD", 410, 765, fontSmall);
            canvas.DrawText("D.%", 450, 765, fontSmall);
            canvas.DrawText("TOTAL", 490, 765, fontSmall);
            canvas.DrawLine(0, 785, 576, 785, fontNormal);

            // Dividers run from the table header rule at 735 to the table bottom at 1185.
            canvas.DrawLine(305, 735, 306, 1185, fontNormal);
            canvas.DrawLine(333, 735, 334, 1185, fontNormal);
            canvas.DrawLine(408, 735, 408, 1185, fontNormal);
            canvas.DrawLine(448, 735, 448, 1185, fontNormal);
            canvas.DrawLine(488, 735, 488, 1185, fontNormal);


            // Draw itens

            int qtd_itens = 15;
            int espacamento = 25;
            // First row at 815. Fifteen rows at 25 pixels end at 815 + 14*25 = 1165, which is
            // above 1185.
            int x = 815;

            for (int i = 1; i <= qtd_itens; i++)
            {
                canvas.DrawText($"PRODUTO DETALHADO YXZ ZYZ {i}", 5, x, fontSmall);
                canvas.DrawText($"GR", 308, x, fontSmall);
                // Same culture-dependent double formatting as on the sale page, e.g. 18.44 for i =
                // 2.
                canvas.DrawText($"{i * 9.22}", 337, x, fontSmall);
                // Concatenation: for i = 7 this prints "79".
                canvas.DrawText($"{i}9", 412, x, fontSmall);
                canvas.DrawText($"{i}0", 452, x, fontSmall);
                canvas.DrawText($"{i * 599.30}", 492, x, fontSmall);
                x += espacamento;
            }

            // Closes the item table. The tax header and values below are fixed sample strings.
            canvas.DrawLine(0, 1185, 576, 1185, fontNormal);
            canvas.DrawText("CALCULO DO IMPOSTO", 180, 1220, fontSmall);
            canvas.DrawLine(0, 1235, 576, 1235, fontNormal);
            canvas.DrawText("BC ICMS", 5, 1260, fontSmall);
            canvas.DrawText("VL ICMS", 120, 1260, fontSmall);
            canvas.DrawText("BC ICMS ST", 235, 1260, fontSmall);
            canvas.DrawText("VL ICMS ST", 350, 1260, fontSmall);
            canvas.DrawText("VL TOT. NFE", 460, 1260, fontSmall);
            canvas.DrawText("920,11", 5, 1285, fontSmall);
            canvas.DrawText("36,21", 120, 1285, fontSmall);
            canvas.DrawText("0,00", 235, 1285, fontSmall);
            canvas.DrawText("0,00", 350, 1285, fontSmall);
            canvas.DrawText("56.362,01", 460, 1285, fontSmall);
            // Protocol lines sit between the rules at 1300 and 1405.
            canvas.DrawText("PROTOCOLO DE AUTORIZACAO", 160, 1330, fontSmall);
            canvas.DrawText("DANFE EMITIDA EM CONTINGENCIA", 140, 1360, fontSmall);
            canvas.DrawText("DECORRENTE DE PROBLEMAS TECNICOS", 120, 1385, fontSmall);
            canvas.DrawLine(0, 1405, 576, 1405, fontNormal);
            canvas.DrawText("DANFE GERADA PELO BELLENO - WHATS (00) 9 0000-0000", 140, 1420, fontVerySmall);


            // Draw footer recibo

            canvas.DrawLine(0, 1520, 576, 1520, paintPathEffect);


            // The receipt box spans 1615 to 1900, leaving 100 pixels of the 2000-pixel height
            // blank.
            canvas.DrawLine(0, 1615, 0, 1900, fontNormal);
            canvas.DrawLine(575, 1615, 575, 1900, fontNormal);
            canvas.DrawLine(0, 1615, 576, 1615, fontNormal);
            canvas.DrawText("RECIBO", 240, 1635, fontSmall);
            canvas.DrawLine(0, 1650, 576, 1650, fontNormal);

            canvas.DrawText("CONFIRMO QUE RECEBI OS PROTUDOS", 25, 1700, fontSmall);
            canvas.DrawText("DA NFE 12365 SERIE 0001 EMITIDA EM 14/10/19 15:30 ", 25, 1725, fontSmall);
            canvas.DrawText("PELA EMPRESA: SUA EMPRESA AQUI", 25, 1750, fontSmall);
            canvas.DrawText("CNPJ: 99.999.999/9999-99", 25, 1775, fontSmall);


            canvas.DrawLine(25, 1860, 551, 1860, fontNormal);
            // Local time, in the same format as the sale receipt.
            canvas.DrawText($"SEU CLIENTE AQUI -  {DateTime.Now.ToString("dd/MM/yy HH:mm")}", 25, 1880, fontSmall);

            canvas.DrawLine(0, 1900, 576, 1900, fontNormal);
          
            return bitmap;

        }

        /// <summary>
        /// Draws a bank slip on a 576 x 2800 bitmap. The upper part is drawn in rotated coordinates
        /// so the slip runs lengthwise; a delivery receipt below uses plain coordinates.
        /// </summary>
        private static SKBitmap testPrintBankSlip(int ajuste)
        {

            var loadEmbedded = new LoadEmbeddedResource();
            var font = loadEmbedded.LoadFont("Oxygen-Regular");

            int height = 2800;
            int width = 576;

            // The sizes do not follow the names: fontVerySmall (18) is larger than fontSmall (17),
            // and fontDefault and fontSmall are both 17.
            SKPaint fontDefault = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 17f,
                Color = SKColors.Black
            };

            SKPaint fontSmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 17f,
                Color = SKColors.Black
            };

            SKPaint fontVerySmall = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 18f,
                Color = SKColors.Black
            };

            SKPaint fontTinny = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 16f,
                Color = SKColors.Black
            };

            SKPaint fontAux = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 18f,
                Color = SKColors.Black,
            };

            SKPaint fontAux1 = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 16f,
                Color = SKColors.Black,
            };

            SKPaint fontVeryBig = new SKPaint(new SKFont { Typeface = font })
            {
                TextSize = 33f,
                Color = SKColors.Black
            };

            SKPaint paintWhite = new SKPaint(new SKFont { Typeface = font })
            {

                Color = SKColors.White

            };

            SKPaint paintBlack = new SKPaint(new SKFont { Typeface = font })
            {

                Color = SKColors.Black
            };


            var paintPathEffect = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 2,
                PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
            };


            // Bitmap and canvas are created only after the paints, but before any drawing.
            var bitmap = new SKBitmap(width, height, Rgb565, SKAlphaType.Unknown);
            var canvas = new SKCanvas(bitmap);

            canvas.DrawColor(SKColors.White, Src);

            // A 90-degree turn about (288, 288) maps a drawing point (x, y) to pixel (576 - y, x).
            // So drawing x from 0 to 2200 runs down the bitmap rows, and y from 0 to 576 runs
            // across the columns right to left; (0, 576) lands at pixel (0, 0). The ITF barcode
            // drawn next at (805, 468) is placed in these rotated coordinates.
            canvas.RotateDegrees(90f,width/2, width/2);

            //BARCODE
            canvas.DrawBitmap(GenerateBarcode.GenerateITF25("10496809100000039905826969920118341183000009"), 805, 468, paintWhite);

            // Rules drawn with paintBlack use this 1-pixel stroke from here on.
            paintBlack.StrokeWidth = 1;

            // Frames the payer's receipt section, which occupies drawing x 0 to 620.
            canvas.DrawLine(0, 0, 0, 575, paintBlack); // Left
            canvas.DrawLine(0, 1, 620, 1, paintBlack);
            canvas.DrawLine(0, 620, 0, 620, paintBlack);
            canvas.DrawLine(0, 576, 620, 576, paintBlack);

            // Receipt fields pair a label with a value baseline 25 pixels below it.
            canvas.DrawText("RECIBO AO PAGADOR", 15, 30, fontDefault);

            canvas.DrawText("BENEFICIÁRIO", 15, 125, fontSmall);
            canvas.DrawText("SUA EMPRESA AQUI 99.999.999/9999-99", 15, 150, fontSmall);
            canvas.DrawText("RUA DOS SISTEMAS, 321", 15, 170, fontTinny);
            canvas.DrawText("83000-000 VALE DO PINHAO - CURITIBA - PR", 15, 190, fontTinny);

            canvas.DrawText("AGÊNCIA / CODIGO BENEFICÍARIO", 15, 235, fontDefault);
            canvas.DrawText("123654/9", 15, 260, fontTinny);

            canvas.DrawText("DATA DOCUMENTO", 400, 235, fontDefault);
            // The document date is the current local date, formatted day/month/four-digit year.
            canvas.DrawText($"{DateTime.Now.ToString("dd/MM/yyyy") }", 400, 260, fontTinny);

            canvas.DrawText("NOSSO NUMERO", 15, 315, fontDefault);
            canvas.DrawText($"14186426485300000-5", 15, 340, fontTinny);

            canvas.DrawText("NUMERO DO DOCUMENTO", 400, 315, fontDefault);
            canvas.DrawText("1418000", 400, 340, fontTinny);

            canvas.DrawText("PAGADOR", 15, 395, fontDefault);
            canvas.DrawText("SEU CLIENTE AQUI 99.999.999-99", 15, 420, fontTinny);
            canvas.DrawText("RUA DOS CLIENTES, 123", 15, 445, fontTinny);
            canvas.DrawText("81000-321 CENTRO - CURITIBA - PR", 15, 470, fontTinny);

            canvas.DrawText("VALOR DOCUMENTO", 15, 525, fontSmall);
            canvas.DrawText($"199.90", 15, 550, fontTinny);

            canvas.DrawText("VENCIMENTO", 400, 525, fontSmall);
            // The due date is 30 days after the current local date. It is computed separately each
            // time it is drawn.
            canvas.DrawText($"{DateTime.Now.AddDays(30).ToString("dd/MM/yyyy")}", 400, 550, fontTinny);

            // Solid lines at 620 and 820 bound the gap between the receipt section and the main
            // slip, with a dashed cut line at 720 between them.
            canvas.DrawLine(620, 0, 620, 575, paintBlack);
            canvas.DrawLine(720, 0, 720, 575, paintPathEffect);
            canvas.DrawLine(820, 0, 820, 575, paintBlack);

            // Short verticals split the cells of the two rows between the horizontal rules at 130,
            // 170 and 210.
            canvas.DrawLine(995, 170, 995, 210, paintBlack);
            canvas.DrawLine(1040, 130, 1040, 170, paintBlack);
            canvas.DrawLine(1295, 130, 1295, 170, paintBlack);
            canvas.DrawLine(1445, 130, 1445, 170, paintBlack);
            canvas.DrawLine(1545, 130, 1545, 170, paintBlack);
            canvas.DrawLine(1095, 170, 1095, 210, paintBlack);
            canvas.DrawLine(1245, 170, 1245, 210, paintBlack);
            canvas.DrawLine(1395, 170, 1395, 210, paintBlack);
            canvas.DrawLine(1545, 170, 1545, 210, paintBlack);
            // Splits the right-hand value column, x 1750 onward, from the main fields between y 50
            // and 410.
            canvas.DrawLine(1750, 50, 1750, 410, paintBlack);

            // Horizontal rules of the main slip, spanning drawing x 820 to 2100.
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

            // Right-column rules 40 pixels apart, one per deduction and addition row.
            canvas.DrawLine(1750, 250, 2100, 250, paintBlack);
            canvas.DrawLine(1750, 290, 2100, 290, paintBlack);
            canvas.DrawLine(1750, 330, 2100, 330, paintBlack);
            canvas.DrawLine(1750, 370, 2100, 370, paintBlack);


            //Title
            var logo_caixa = loadEmbedded.LoadImage(EBanco.Caixa);
            // The same loaded image is resized twice, to 200x60 for the receipt and 155x40 for the
            // slip header. Neither size keeps the source proportions.
            var thumb_logo_caixa = logo_caixa.Resize(new SKImageInfo(200, 60), High);
            canvas.DrawBitmap(thumb_logo_caixa, 10, 45, paintWhite);
            var thumb_logo_mini = logo_caixa.Resize(new SKImageInfo(155, 40), High);
            canvas.DrawBitmap(thumb_logo_mini, 850, 5, paintWhite);
            // Header strings are drawn as fixed literals in the 33-point paint.
            canvas.DrawText("|104-0|", 1020, 40, fontVeryBig);
            canvas.DrawText("10495.82693 69761.111249 29610.000084 7 80210000012957", 1135, 40, fontVeryBig);


            // Main fields put the label at x 850 and the value 20 pixels lower. Right-column
            // labels use x 1760, with values at x 1900.
            canvas.DrawText("LOCAL PAGAMENTO", 850, 65, fontDefault);
            canvas.DrawText("PAGAVÉL EM QUALQUER BANCO MESMO APÓS O VENCIMENTO", 850, 85, fontAux);

            canvas.DrawText("VENCIMENTO", 1760, 65, fontDefault);
            canvas.DrawText($"{DateTime.Now.AddDays(30).ToString("dd/MM/yyyy")}", 1900, 85, fontAux);

            canvas.DrawText("BENEFICIÁRIO", 850, 105, fontDefault);
            canvas.DrawText("SUA EMPRESA AQUI 99.999.999/9999-99", 850, 125, fontSmall);
            canvas.DrawText("AGÊNCIA/CÓDIGO BENEFICIÁRIO", 1760, 105, fontDefault);
            canvas.DrawText($"1236548/9", 1900, 125, fontAux);

            canvas.DrawText("DATA DOCUMENTO", 850, 145, fontDefault);
            canvas.DrawText($"{DateTime.Now.ToString("dd/MM/yyyy")}", 850, 165, fontAux);

            canvas.DrawText("NUMERO DO DOCUMENTO", 1050, 145, fontDefault);
            canvas.DrawText($"1410000", 1050, 165, fontAux);

            canvas.DrawText("TIPO DOC.", 1300, 145, fontDefault);
            canvas.DrawText("DM", 1300, 165, fontAux);

            canvas.DrawText("ACEITE", 1450, 145, fontDefault);
            canvas.DrawText("N", 1450, 165, fontAux);

            canvas.DrawText("DATA PROCESSAMENTO", 1550, 145, fontDefault);
            canvas.DrawText($"{DateTime.Now.ToString("dd/MM/yyyy")}", 1550, 165, fontAux);

            canvas.DrawText("NOSSO Number", 1760, 145, fontDefault);
            canvas.DrawText($"14186426485300000-5", 1900, 165, fontAux);

            // Fields with empty strings keep their label with a blank value slot.
            canvas.DrawText("USO DO BANCO", 850, 185, fontDefault);
            canvas.DrawText("", 850, 205, fontAux);

            canvas.DrawText("CIP", 1000, 185, fontDefault);
            canvas.DrawText("", 1000, 205, fontAux);

            canvas.DrawText("CARTEIRA", 1100, 185, fontDefault);
            canvas.DrawText("RG", 1100, 205, fontAux);

            canvas.DrawText("ESPÉCIE MOEDA", 1250, 185, fontDefault);
            canvas.DrawText("R$", 1250, 205, fontAux);

            canvas.DrawText("Quantity", 1400, 185, fontDefault);
            canvas.DrawText("1", 1400, 205, fontAux);

            canvas.DrawText("VALOR", 1550, 185, fontDefault);
            canvas.DrawText("199.90", 1550, 205, fontAux);

            canvas.DrawText("(=) VALOR DOCUMENTO", 1760, 185, fontDefault);
            canvas.DrawText($"199.90", 1900, 205, fontAux);

            canvas.DrawText("(-) DESCONTO/ABATIMENTO", 1760, 225, fontDefault);
            canvas.DrawText("", 1900, 245, fontAux);

            canvas.DrawText("(-) OUTRAS DEDUÇÕES", 1760, 265, fontDefault);
            canvas.DrawText("", 1900, 285, fontAux);

            canvas.DrawText("(+) MORA/MULTA", 1760, 305, fontDefault);
            canvas.DrawText("", 1900, 325, fontAux);

            canvas.DrawText("(+) OUTROS ACRÉSCIMOS", 1760, 345, fontDefault);
            canvas.DrawText("", 1900, 365, fontAux);

            canvas.DrawText("(=) VALOR COBRADO", 1760, 385, fontDefault);
            canvas.DrawText("", 2100, 405, fontAux);

            canvas.DrawText("INSTRUÇÕES", 850, 230, fontDefault);

            // Instruction lines start at 250 and step 20 pixels per line.
            int espacamento = 20;
            int y = 250;
            canvas.DrawText("PEDIDO Nº 12346 Valor do pedido 199.90", 850, y, fontAux1);
            y += espacamento;
            canvas.DrawText("Boleto 1/1 Condição de pagamento 30 DIAS", 850, y, fontAux1);

            // The payer name and address start at x 950, to the right of the PAGADOR label.
            canvas.DrawText("PAGADOR:", 850, 430, fontDefault);
            canvas.DrawText("SEU CLIENTE AQUI 99.999.999-99", 950, 430, fontSmall);
            canvas.DrawText("UA DOS CLIENTES, 123 81000-321 - CENTRO - CURITIBA - PR", 950, 450, fontAux);

            // Set at x 1850, in the right column below the rule at 410.
            canvas.DrawText("FICHA DE COMP.", 1850, 430, fontDefault);
            canvas.DrawText("AUTENTICAÇÃO MECÂNICA", 1850, 450, fontDefault);



            // In the bitmap this dashed line becomes the horizontal cut at row 2200, below the
            // rotated slip.
            canvas.DrawLine(2200, 0, 2200, 576, paintPathEffect);

            // Draw footer recibo

            canvas.RotateDegrees(270f, width / 2, width / 2);

            // The earlier 90-degree turn plus this 270-degree turn about the same point add up to
            // 360, so drawing coordinates equal pixel coordinates again. The receipt box spans
            // rows 2300 to 2600, below the cut at 2200.
            canvas.DrawLine(0, 2300, 0, 2600, paintBlack);
            canvas.DrawLine(575, 2300, 576, 2600, paintBlack);
            canvas.DrawLine(0, 2300, 576, 2300, paintBlack);
            canvas.DrawText("RECIBO DE ENTREGA", 200, 2330, fontDefault);
            canvas.DrawLine(0, 2350, 576, 2350, paintBlack);

            // Receipt text at x 25, 25 pixels between baselines, in the 17-point paint.
            canvas.DrawText("CONFIRMO QUE RECEBI O Boleto", 25, 2400, fontDefault);
            canvas.DrawText("NO VALOR DE R$199.90 COM VENCIMENTO EM 12/12/2020 ", 25, 2425, fontDefault);
            canvas.DrawText("NOSSO NUMERO 14186426485300000-5 ", 25, 2450, fontDefault);
            canvas.DrawText("NUMERO DOCUMENTO 1410000", 25, 2475, fontDefault);


            canvas.DrawLine(25, 2535, 500, 2535, paintBlack);
            // Local time, formatted day/month/two-digit year with 24-hour time.
            canvas.DrawText($"SEU CLIENTE AQUI -  {DateTime.Now.ToString("dd/MM/yy HH:mm")}", 25, 2555, fontDefault);

            // Drawn in plain coordinates at row 2100, above the dashed cut at 2200.
            canvas.DrawLine(0, 2100, 576, 2100, paintBlack);
            canvas.DrawLine(0, 2600, 576, 2600, paintBlack);
            
            // Returns the bitmap. PrintBankSlip sends it with 256 as the second argument.
            return bitmap;

        }


        #endregion

    }



}
