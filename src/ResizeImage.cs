/*
 * Decides whether a saved image falls under the configured folder, subfolder option and file-name
 * mask, and if it does, writes a resized copy beside it. The designer sets ShouldResizeImage as
 * the condition of the Yes branch, whose only activity runs codeActivity1_ExecuteCode; the No
 * branch does nothing. Both methods read File, which picks the changed path from FileSystemArgs.
 * Each output path is added to the static CRCFiles list before the copy is created, so the
 * condition rejects that path if the copy is later handled as a saved file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Workflow.Activities;
using EPiServer.WorkflowFoundation.Activities;
using EPiServer.Web.Hosting;
using EPiServer;
using System.Drawing;
using System.IO;
using EPiServer.PlugIn;
using EPiServer.WorkflowFoundation.UI;

namespace EPiServer.Labs.Workflows.ImageResize
{
    [WorkflowPlugIn(Area = PlugInArea.None, Url = "~/modules/EPiServer.Labs.Workflows.ImageResize/ResizeWorkflowUI.ascx")]
    public sealed partial class ResizeImage : SequentialWorkflowActivity
    {
        /// <summary>
        /// Static, so every workflow instance in the process shares one list of written copies;
        /// read it through CRCFiles, which creates the list on first use.
        /// </summary>
        private static List<string> _crcFiles;

        public WorkflowFileSystemEventArgs FileSystemArgs { get; set; }

        public string File 
        { 
            get 
            { 
                //The argument holds both VirtualPath and NewVirtualPath 
                //depending on the value of EventType 
                if (String.IsNullOrEmpty(FileSystemArgs.VirtualPath)) 
                    return FileSystemArgs.NewVirtualPath; 
 
                return FileSystemArgs.VirtualPath; 
            } 
        }

        public string VirtualPath { get; set; }

        public bool IncludeSubFolders { get; set; }

        public string FileNameMask { get; set; }

        public string MaxHeight { get; set; }

        public string MaxWidth { get; set; }

        public string NewFileName { get; set; }

        public static List<string> CRCFiles
        {
            get
            {
                if (_crcFiles == null)
                    _crcFiles = new List<string>();
                return _crcFiles;
            }
        }

        public ResizeImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static lock, so only one instance at a time opens, resizes and writes an image, across
        /// all workflow instances.
        /// </summary>
        private static object ImageLock = new object();

        private void codeActivity1_ExecuteCode(object sender, EventArgs e)
        {
            Image image = null;
            Bitmap newImage = null;
            Stream outputStream = null;
            Stream stream = null;
            try
            {
                Monitor.Enter(ImageLock);
                //Opens the changed file 
                stream = VirtualPathProvider.OpenFile(File);
                image = Image.FromStream(stream);

                int width = image.Width;
                int height = image.Height;

                // Resize
                double ratio = (double)width / height;

                // Width is clamped first and height second, both using the original aspect ratio,
                // so the result fits both limits. For example, 1600x1200 (ratio 1.333) with
                // MaxWidth 800 and MaxHeight 500 becomes 800x600, then 666x500. An empty limit is
                // skipped, a non-numeric one makes int.Parse throw, and the casts truncate.
                if (!String.IsNullOrEmpty(MaxWidth))
                {
                    int newWidth = int.Parse(MaxWidth);
                    if (width > newWidth)
                    {
                        width = newWidth;
                        height = (int)(newWidth / ratio);
                    }
                }

                if (!String.IsNullOrEmpty(MaxHeight))
                {
                    int newHeight = int.Parse(MaxHeight);
                    if (height > newHeight)
                    {
                        height = newHeight;
                        width = (int)(newHeight * ratio);
                    }
                }

                newImage = ImageResize(image, width, height);

                // The copy is saved in the source's own format, so a JPEG source gives JPEG bytes
                // whatever extension the pattern produces.
                var format = image.RawFormat;
                string sDirectory = VirtualPathUtility.GetDirectory(File);
                string sFileName = Path.GetFileNameWithoutExtension(VirtualPathUtility.GetFileName(File));
                string sExt = VirtualPathUtility.GetExtension(File);
                // NewFileName is a String.Format pattern where {0} is the name without its
                // extension and {1} is the extension without its dot. For example, "{0}_small.{1}"
                // applied to /images/photo.jpg gives /images/photo_small.jpg in the same folder.
                string sSaveFile = VirtualPathUtility.Combine(sDirectory, string.Format(NewFileName, sFileName, sExt.TrimStart('.')));
                // The path is recorded before the file is created, so that if writing the copy
                // starts this workflow for it, ShouldResizeImage finds the path and skips it.
                CRCFiles.Add(sSaveFile);
                UnifiedDirectory oDir = (UnifiedDirectory)HostingEnvironment.VirtualPathProvider.GetDirectory(VirtualPathUtility.GetDirectory(File));
                UnifiedFile oFile = oDir.CreateFile(VirtualPathUtility.GetFileName(sSaveFile));
                
                // FileMode.Create replaces any file of that name, so saving the source again
                // overwrites its earlier copy.
                outputStream = oFile.Open(FileMode.Create);
                newImage.Save(outputStream, format);
            }
            finally
            {
                // Disposes the source, closes the source and output streams and disposes the bitmap
                // whether or not the resize succeeded, then releases the lock.
                if (image != null)
                    image.Dispose();
                if (stream != null)
                    stream.Close();
                if (outputStream != null)
                    outputStream.Close();
                if (newImage != null)
                    newImage.Dispose();
                Monitor.Exit(ImageLock);
            }
        }

        /// <summary>
        /// Stretches the whole source into a new bitmap of exactly the given size. It keeps no
        /// aspect ratio itself, so callers pass dimensions that are already scaled.
        /// </summary>
        public static Bitmap ImageResize(Image srcImage, int newWidth, int newHeight)
        {
            //create a new Bitmap the size of the new image
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            //create a new graphic from the Bitmap
            using (Graphics graphic = Graphics.FromImage(newImage))
            {
                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                //Copy the old image to the new and resized 
                Rectangle rectangle = new Rectangle(0, 0, newWidth, newHeight);
                graphic.DrawImage(srcImage, rectangle);
            }

            return newImage;
        }

        /// <summary> 
        /// Determines whether or not the image should be resized 
        /// </summary> 
        protected void ShouldResizeImage(object sender, ConditionalEventArgs args)
        {
            // Starts as true, and each failed test sets it to false and returns. The folder and
            // mask tests compare lowercased text, so they ignore case.
            args.Result = true;


            // With subfolders, any file whose path begins with VirtualPath passes, at any depth.
            // Without them, the file's directory must equal VirtualPath as resolved by
            // UriSupport.ResolveUrlBySettings, ignoring trailing slashes, so /images/ matches
            // /images.
            if (IncludeSubFolders && !File.ToLower().StartsWith(VirtualPath.ToLower()))
            {
                args.Result = false;
                return;
            }
            else if (!IncludeSubFolders && VirtualPathUtility.GetDirectory(File).ToLower().TrimEnd('/') != UriSupport.ResolveUrlBySettings(VirtualPath).ToLower().TrimEnd('/'))
            {
                args.Result = false;
                return;
            }

            string fileName = VirtualPathUtility.GetFileName(File);

            // An empty mask lets every file name pass.
            if (!String.IsNullOrEmpty(FileNameMask) && !FitsMask(fileName.ToLower(), FileNameMask.ToLower()))
            {
                args.Result = false;
                return;
            }
            // Copies this workflow wrote are skipped. This test compares exact strings, not
            // lowercased ones.
            lock (ImageLock)
            {
                if (CRCFiles.Contains(File))
                {
                    args.Result = false;
                }
            }
        }

        private bool FitsMask(string sFileName, string sFileMask)
        {
            // Turns a wildcard mask into a regex: dots become literal, * matches any run of
            // characters and ? matches one character, so "*.jpg" becomes ".*[.]jpg". The regex is
            // not anchored, so a match on any part of the name counts.
            Regex mask = new Regex(sFileMask
                .Replace(".", "[.]")
                .Replace("*", ".*")
                .Replace("?", "."));
            return mask.IsMatch(sFileName);
        }
    }
}
