/*
 * Android implementation of IFile, registered with the Xamarin.Forms dependency service by the
 * assembly attribute below, that writes files into the app's cache directory. Sources are raw
 * bytes, SkiaSharp bitmaps (as PNG files or PDF pages), base64 text, and data downloaded from a
 * URL. Each file is named from the current time through the GenerateFileName extension, plus an
 * extension chosen per method. Every method except CopyFileToCache catches any exception and
 * returns a FileView with HasError set and the exception message, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Droid;
using _belleno.Model.Global;
using _belleno.Interface;
using Xamarin.Forms;
using SkiaSharp;
using Xamarin.Essentials;
using System.Net;
using static _belleno.Common.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(Files))]
namespace _belleno.Droid
{
    /// <summary>
    /// Holds no fields, so calls share no state beyond the files themselves; every method reads
    /// FileSystem.CacheDirectory afresh.
    /// </summary>
    public class Files : IFile
    {
        /// <summary>
        /// typeFile is appended after a dot as given, so "pdf" yields a name ending ".pdf". The
        /// bytes are written whole with the one awaited call in this class.
        /// </summary>
        public async Task<FileView> Create(byte[] b, string typeFile)
        {
            try
            {
                var folder = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.{typeFile}";
                var pathFile = Path.Combine(folder, fileName);
                // CreateDirectory does nothing when the folder already exists, so repeated calls
                // are harmless.
                Directory.CreateDirectory(folder);
                await File.WriteAllBytesAsync(pathFile, b);
                return new FileView {
                    FileName = fileName,
                    FullPath = pathFile,
                    Folder = folder
                };
            }
            catch (System.Exception e)
            {
                return new FileView {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Encodes the bitmap to PNG and writes it to a new cache file. The using declarations
        /// dispose image, encoded data and stream when the try block ends, so the file is closed
        /// before the caller sees the result.
        /// </summary>
        public async Task<FileView> Create(SkiaSharp.SKBitmap bitmap)
        {
            try
            {
                var folder = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.Png";
                var pathFile = Path.Combine(folder, fileName);

                using var image = SKImage.FromBitmap(bitmap);
                using var d = image.Encode(SKEncodedImageFormat.Png, 100);
                using var stream = File.OpenWrite(pathFile);
                d.SaveTo(stream);
                return new FileView {
                    FileName = fileName,
                    FullPath = pathFile,
                    Folder = folder
                };
            }
            catch (System.Exception e)
            {
                return new FileView {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Writes one PNG per bitmap, with the same steps as the single-bitmap overload. Because
        /// the using declarations sit inside the loop body, each file is closed before the next is
        /// opened. An empty sequence returns an empty list.
        /// </summary>
        public async Task<IEnumerable<FileView>> Create(IEnumerable<SKBitmap> bitmap)
        {
            try
            {
                var data = new List<FileView>();
                var folder = FileSystem.CacheDirectory;
                foreach (var item in bitmap)
                {
                    var fileName = $"{System.DateTime.Now.GenerateFileName()}.Png";
                    var pathFile = Path.Combine(folder, fileName);

                    using var image = SKImage.FromBitmap(item);
                    using var d = image.Encode(SKEncodedImageFormat.Png, 100);
                    using var stream = File.OpenWrite(pathFile);
                    d.SaveTo(stream);
                    data.Add(new FileView
                    {
                        FileName = fileName,
                        FullPath = pathFile,
                        Folder = folder
                    });
                }
                return data;
            }
            catch (System.Exception e)
            {
                // If any bitmap fails, files already written stay on disk, but the list returned
                // holds only this single error entry.
                return new List<FileView>
                {
                    new FileView
                    {
                        HasError = true,
                        Error = e.Message
                    }
                };
            }
        }

        /// <summary>
        /// Produces a one-page PDF whose page is 1654 by 2339 units. The bitmap is resized to width
        /// by height and drawn centred horizontally, 10 units from the top.
        /// </summary>
        public async Task<FileView> SavePDF(SKBitmap bitmap, int width, int height)
        {
            try
            {
                var ImageWidth = 1654;
                var ImageHeight = 2339;
                var folder = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.Pdf";
                var pathFile = Path.Combine(folder, fileName);
                // Integer division sets the left offset: width 1000 gives (1654 - 1000) / 2 = 327,
                // and width 1001 gives 653 / 2 = 326. A width above 1654 gives a negative X, so
                // the image spills past both page edges.
                var point = new SKPoint
                {
                    X = (ImageWidth - width) / 2,
                    Y = 10
                };
                using (var stream = new SKFileWStream(pathFile))
                using (var document = SKDocument.CreatePdf(stream))
                {
                    // Resize stretches to exactly width by height, so a bitmap with a different
                    // aspect ratio is distorted.
                    var croppedBitmap = bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.High);
                    using (var canvas = document.BeginPage(ImageWidth, ImageHeight))
                    using (var paint = new SKPaint())
                    {
                        canvas.DrawBitmap(croppedBitmap, point, null);
                        // EndPage has to close the current page before document.Close finalises
                        // the PDF into the file stream.
                        document.EndPage();
                    }
                    document.Close();
                }

                return new FileView
                {
                    FileName = fileName,
                    FullPath = pathFile,
                    Folder = folder
                };
            }
            catch (System.Exception e)
            {
                return new FileView
                {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Puts all bitmaps into one PDF, one page per bitmap, each placed as in the single-page
        /// overload. With an empty sequence, the PDF has no pages and the returned list is empty.
        /// </summary>
        public async Task<IEnumerable<FileView>> SavePDF(IEnumerable<SKBitmap> bitmap, int width, int height)
        {
            try
            {

                var ImageWidth = 1654;
                var ImageHeight = 2339;
                var data = new List<FileView>();
                var folder = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.Pdf";
                var pathFile = Path.Combine(folder, fileName);
                var point = new SKPoint
                {
                    X = (ImageWidth - width) / 2,
                    Y = 10
                };
                using (var stream = new SKFileWStream(pathFile))
                using (var document = SKDocument.CreatePdf(stream))
                {
                    foreach (var item in bitmap)
                    {
                        var croppedBitmap = item.Resize(new SKImageInfo(width, height), SKFilterQuality.High);
                        using (var canvas = document.BeginPage(ImageWidth, ImageHeight))
                        using (var paint = new SKPaint())
                        {
                            canvas.DrawBitmap(croppedBitmap, point, null);
                            document.EndPage();
                        }
                        // One entry is added per page, and every entry carries the same file name
                        // and path, because all pages share one document.
                        data.Add(
                            new FileView
                            {
                                FileName = fileName,
                                FullPath = pathFile,
                                Folder = folder
                            }
                        );
                    }
                    document.Close();
                }
                return data;
            }
            catch (System.Exception e)
            {
                return new List<FileView>
                {
                    new FileView
                    {
                        HasError = true,
                        Error = e.Message
                    }
                };
            }
        }

        /// <summary>
        /// Decodes base64 and writes the bytes as a PNG under Photo360/{folder} inside the cache
        /// directory. The returned Folder is the folder argument, not the full directory. Malformed
        /// base64 throws a FormatException, which ends up as an error FileView.
        /// </summary>
        public async Task<FileView> SaveImage(string base64, string folder)
        {
            try
            {
                var folderInit = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.Png";
                byte[] bytes = System.Convert.FromBase64String(base64);
                var stream = new MemoryStream(bytes);
                // folder may hold further separators, and the whole chain of directories is
                // created in the next step.
                var file = System.IO.Path.Combine($"{folderInit}/Photo360/{folder}", fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                var myFileBuffer = new byte[bytes.Length];
                using (var fs = new FileStream(file, FileMode.Create))
                {
                    using (Stream s = stream)
                    {
                        // A single Read fills the buffer, because a MemoryStream over an array
                        // returns every remaining byte at once.
                        s.Read(myFileBuffer, 0, (int)s.Length);
                    }
                    var length = myFileBuffer.Length;
                    fs.Write(myFileBuffer, 0, length);
                }
                return new FileView {
                    FileName = fileName,
                    FullPath = file,
                    Folder = folder,
                };
            }
            catch (System.Exception e)
            {
                return new FileView
                {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Downloads the URL with a blocking WebClient call and saves the bytes at the cache root
        /// with a .Png extension, whatever the content is. The folder argument is only copied into
        /// the result and plays no part in the path.
        /// </summary>
        public async Task<FileView> SaveImage(Uri url, string folder)
        {
            try
            {
                var folderInit = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.Png";
                WebClient wc = new WebClient();
                byte[] bytes = wc.DownloadData(url);
                Stream stream = new MemoryStream(bytes);
                // If CacheDirectory is null, the empty string makes the path just the file name,
                // relative to the process's current directory.
                var file = System.IO.Path.Combine(folderInit ?? "", fileName);
                var myFileBuffer = new byte[bytes.Length];
                using (var fs = new FileStream(file, FileMode.Create))
                {
                    using (Stream s = stream)
                    {
                        s.Read(myFileBuffer, 0, (int) s.Length);
                    }

                    var length = myFileBuffer.Length;
                    fs.Write(myFileBuffer, 0, length);
                }
                return new FileView {
                    FileName = fileName,
                    FullPath = file,
                    Folder = folder,
                };
            }
            catch (System.Exception e)
            {
                return new FileView
                {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Downloads the URL like SaveImage(Uri, string) and uses the text GetEnumDescription
        /// returns for typeFile as the extension. The result leaves Folder unset.
        /// </summary>
        public async Task<FileView> SaveDocument(Uri url, ETypeFile typeFile)
        {
            try
            {
                var folderInit = FileSystem.CacheDirectory;
                var fileName = $"{System.DateTime.Now.GenerateFileName()}.{typeFile.GetEnumDescription()}";
                WebClient wc = new WebClient();
                byte[] bytes = wc.DownloadData(url);
                Stream stream = new MemoryStream(bytes);
                var file = System.IO.Path.Combine(folderInit ?? "", fileName);
                var myFileBuffer = new byte[bytes.Length];
                using (var fs = new FileStream(file, FileMode.Create))
                {
                    using (Stream s = stream)
                    {
                        s.Read(myFileBuffer, 0, (int) s.Length);
                    }

                    var length = myFileBuffer.Length;
                    fs.Write(myFileBuffer, 0, length);
                }
                return new FileView {
                    FileName = fileName,
                    FullPath = file,
                };
            }
            catch (System.Exception e)
            {
                return new FileView
                {
                    HasError = true,
                    Error = e.Message
                };
            }
        }

        /// <summary>
        /// Copies the database file from the Personal folder into the cache folder when it exists, deleting any file
        /// already at the target first.
        /// </summary>
        public async Task CopyFileToCache()
        {
            // The file name is fixed, so source and copy always share the same name.
            string databaseName = "_bellenoV2_test.db3";
            string pathDatabase = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), databaseName);
            string path = System.IO.Path.Combine(FileSystem.CacheDirectory, databaseName);

            // When the source database is missing, the method returns without doing anything or
            // reporting it. Unlike the other methods, any I/O exception reaches the caller.
            if (System.IO.File.Exists(pathDatabase))
            {
                // File.Copy without the overwrite flag throws if the target exists, so an earlier
                // copy is deleted first.
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                System.IO.File.Copy(pathDatabase, path);
            }
        }
    }
}
