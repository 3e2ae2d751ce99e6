// Stand-in for the CMS host: finds the workflow plug-in by its WorkflowPlugInAttribute, keeps its
// start parameters, and starts it in a WorkflowRuntime for every file saved through UnifiedPathProvider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Workflow.Runtime;
using EPiServer.PlugIn;
using EPiServer.Web.Hosting;
using EPiServer.WorkflowFoundation.Activities;

namespace CmsStandIn
{
    public class Global : HttpApplication
    {
        public static Type PlugInType;
        public static string PlugInUrl;
        public static IDictionary<string, object> Parameters = new Dictionary<string, object>();
        public static readonly List<string> Log = new List<string>();
        private static WorkflowRuntime runtime;

        protected void Application_Start(object sender, EventArgs e)
        {
            HostingEnvironment.RegisterVirtualPathProvider(new UnifiedPathProvider("~/images", Server.MapPath("~/images")));
            UnifiedPathProvider.Saved += OnSaved;
            foreach (string dll in Directory.GetFiles(Server.MapPath("~/bin"), "*.dll"))
                FindPlugIn(dll);
            runtime = new WorkflowRuntime();
            runtime.WorkflowTerminated += (s, args) => Write("Workflow terminated: " + args.Exception.Message);
            runtime.StartRuntime();
        }

        private static void OnSaved(string virtualPath)
        {
            Write("Saved " + virtualPath);
            try
            {
                StartWorkflow(virtualPath);
            }
            catch (Exception ex)
            {
                Write(PlugInType + " did not start: " + ex.Message);
            }
        }

        private static void StartWorkflow(string virtualPath)
        {
            var parameters = new Dictionary<string, object>(Parameters);
            parameters["FileSystemArgs"] = new WorkflowFileSystemEventArgs { VirtualPath = virtualPath };
            runtime.CreateWorkflow(PlugInType, parameters).Start();
        }

        private static void Write(string line)
        {
            lock (Log)
                Log.Add(line);
        }

        private static void FindPlugIn(string dll)
        {
            // Each attributed type overwrites the one found before, so only the last plug-in is
            // kept. The CMS, by contrast, registers every plug-in it finds.
            foreach (Type type in Assembly.Load(AssemblyName.GetAssemblyName(dll)).GetTypes())
            {
                var attribute = (WorkflowPlugInAttribute)Attribute.GetCustomAttribute(type, typeof(WorkflowPlugInAttribute));
                if (attribute != null)
                {
                    PlugInType = type;
                    PlugInUrl = attribute.Url;
                }
            }
        }
    }
}
