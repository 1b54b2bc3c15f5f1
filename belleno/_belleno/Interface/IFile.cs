/*
 * File operations that store bytes, bitmaps, PDFs, base64 or downloaded images and documents, each
 * returning FileView results. The list overloads return one sequence for the whole input.
 */
using _belleno.Model.Global;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Interface
{
    public interface IFile
    {
        Task<FileView> Create(byte[] b, string typeFile);
        Task<FileView> Create(SkiaSharp.SKBitmap bitmap);
        Task<IEnumerable<FileView>> Create(IEnumerable<SkiaSharp.SKBitmap> bitmap);
        /// <summary>
        /// Width and height are passed apart from the bitmap, so the PDF size need not match it.
        /// </summary>
        Task<FileView> SavePDF(SkiaSharp.SKBitmap bitmap, int width, int height);
        Task<FileView> SaveImage(string base64, string folder);
        Task<FileView> SaveImage(Uri url, string folder);
        Task<IEnumerable<FileView>> SavePDF(IEnumerable<SkiaSharp.SKBitmap> bitmap, int width, int height);
        /// <summary>
        /// Returns only a Task, so callers get no file result back.
        /// </summary>
        Task CopyFileToCache();
        Task<FileView> SaveDocument(Uri url, Common.Enums.ETypeFile typeFile);
    }
}
