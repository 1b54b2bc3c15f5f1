/*
 * Passes file work straight to the platform IFile implementation, which Xamarin.Forms'
 * DependencyService resolves again on every call. The work covers raw bytes, single or many
 * bitmaps, PDFs, images from base64 or a URL, documents from a URL, and a copy to cache. None of
 * the methods adds logic of its own, so each returns exactly what the platform call returns.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Interface;
using _belleno.Model.Global;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    /// <summary>
    /// Classe criada para manipular os arquivos do device
    /// </summary>
    public class ServiceFile
    {
        public async Task<FileView> Create(byte[] b, ETypeFile typeFile)
        {
            // This FileView is overwritten by the platform result, so a null from the platform
            // reaches the caller as null.
            var rs = new FileView();
            // The file type travels as its enum description text, while SaveDocument passes the
            // ETypeFile value itself.
            rs = await DependencyService.Get<IFile>().Create(b, typeFile.GetEnumDescription());
            return rs;
        }

        public async Task<FileView> Create(SKBitmap bitmap)
        {
            var rs = new FileView();
            rs = await DependencyService.Get<IFile>().Create(bitmap);
            return rs;
        }

        public async Task<IEnumerable<FileView>> Create(IEnumerable<SKBitmap> bitmap)
        {
            // The returned sequence is whatever the platform produces for the given bitmaps, not
            // built here.
            IEnumerable<FileView> rs = await DependencyService.Get<IFile>().Create(bitmap);
            return rs;
        }

        /// <summary>
        /// Passando o bitmap mais a altura e largura para criar um arquivo PDF.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="widht"></param>
        /// <param name="height"></param>
        public async Task<FileView> SavePDF(SKBitmap bitmap, int widht, int height)
        {
            var rs = new FileView();
            // widht and height are forwarded unchanged, with no checks on their values.
            rs = await DependencyService.Get<IFile>().SavePDF(bitmap, widht, height);
            return rs;
        }

        public async Task<IEnumerable<FileView>> SavePDF(IEnumerable<SKBitmap> bitmap, int widht, int height)
        {
            IEnumerable<FileView> rs = await DependencyService.Get<IFile>().SavePDF(bitmap, widht, height);
            return rs;
        }

        public async Task<FileView> SaveImage(string base64, string folder)
        {
            var rs = new FileView();
            // The folder name and the base64 text are forwarded as given, without validation.
            rs = await DependencyService.Get<IFile>().SaveImage(base64, folder);
            return rs;
        }

        public async Task<FileView> SaveImage(Uri url, string folder)
        {
            var rs = new FileView();
            rs = await DependencyService.Get<IFile>().SaveImage(url, folder);
            return rs;
        }

        public async Task CopyFileToCache()
        {
            // Takes no arguments, so what is copied is decided by the platform implementation.
            await DependencyService.Get<IFile>().CopyFileToCache();
        }

        /// <summary>
        /// Baixando o arquivo usando o código nativo para dar uma melhor performance
        /// </summary>
        public async Task<FileView> SaveDocument(Uri url, ETypeFile typeFile)
        {
            var rs = new FileView();
            // Unlike the byte overload of Create, the ETypeFile value is passed directly.
            rs = await DependencyService.Get<IFile>().SaveDocument(url, typeFile);
            return rs;
        }

    }
}
