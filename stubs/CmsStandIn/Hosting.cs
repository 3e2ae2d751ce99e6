// Stand-in for the CMS: a VirtualPathProvider over a real folder, whose directories and files are
// UnifiedDirectory and UnifiedFile; closing a stream written through UnifiedFile.Open raises Saved.
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace EPiServer.Web.Hosting
{
    public class UnifiedPathProvider : VirtualPathProvider
    {
        public static event Action<string> Saved;
        private readonly string virtualRoot;
        private readonly string physicalRoot;

        public UnifiedPathProvider(string virtualRoot, string physicalRoot)
        {
            this.virtualRoot = VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(virtualRoot));
            this.physicalRoot = physicalRoot;
        }

        internal string MapPath(string virtualPath)
        {
            string path = VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(virtualPath));
            if (!path.StartsWith(virtualRoot, StringComparison.OrdinalIgnoreCase))
                return null;
            return Path.Combine(physicalRoot, path.Substring(virtualRoot.Length).TrimEnd('/'));
        }

        internal static void OnSaved(string virtualPath)
        {
            if (Saved != null)
                Saved(virtualPath);
        }

        public override bool FileExists(string virtualPath)
        {
            string path = MapPath(virtualPath);
            return path == null ? Previous.FileExists(virtualPath) : File.Exists(path);
        }

        public override bool DirectoryExists(string virtualDir)
        {
            string path = MapPath(virtualDir);
            return path == null ? Previous.DirectoryExists(virtualDir) : Directory.Exists(path);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            return MapPath(virtualPath) == null ? Previous.GetFile(virtualPath) : new UnifiedFile(this, VirtualPathUtility.ToAbsolute(virtualPath));
        }

        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            return MapPath(virtualDir) == null ? Previous.GetDirectory(virtualDir) : new UnifiedDirectory(this, VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(virtualDir)));
        }
    }

    public class UnifiedDirectory : VirtualDirectory
    {
        private readonly UnifiedPathProvider provider;

        public UnifiedDirectory(UnifiedPathProvider provider, string virtualPath) : base(virtualPath)
        {
            this.provider = provider;
            Directory.CreateDirectory(provider.MapPath(virtualPath));
        }

        public UnifiedFile CreateFile(string name)
        {
            return new UnifiedFile(provider, VirtualPathUtility.Combine(VirtualPath, name));
        }

        /// <summary>
        /// These lists are always empty in this stub, whereas a real provider's VirtualDirectory
        /// lists the folder's subfolders and files.
        /// </summary>
        public override IEnumerable Directories { get { return new ArrayList(); } }
        public override IEnumerable Files { get { return new ArrayList(); } }
        public override IEnumerable Children { get { return new ArrayList(); } }
    }

    public class UnifiedFile : VirtualFile
    {
        private readonly UnifiedPathProvider provider;

        public UnifiedFile(UnifiedPathProvider provider, string virtualPath) : base(virtualPath)
        {
            this.provider = provider;
        }

        public override Stream Open()
        {
            return File.OpenRead(provider.MapPath(VirtualPath));
        }

        public Stream Open(FileMode mode)
        {
            return new SavingStream(provider.MapPath(VirtualPath), mode, VirtualPath);
        }

        private class SavingStream : FileStream
        {
            private string virtualPath;

            public SavingStream(string path, FileMode mode, string virtualPath) : base(path, mode)
            {
                this.virtualPath = virtualPath;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                string saved = virtualPath;
                virtualPath = null;
                if (disposing && saved != null)
                    UnifiedPathProvider.OnSaved(saved);
            }
        }
    }
}
