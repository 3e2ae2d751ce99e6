// Stand-in for the CMS: turns an app-relative path such as ~/images into the rooted path of file paths.
using System.Web;

namespace EPiServer
{
    public static class UriSupport
    {
        public static string ResolveUrlBySettings(string url)
        {
            return VirtualPathUtility.IsAppRelative(url) ? VirtualPathUtility.ToAbsolute(url) : url;
        }
    }
}
