// Stand-in for the CMS host: finds the workflow plug-in by its WorkflowPlugInAttribute, keeps its
// start parameters, and starts it in a WorkflowRuntime for every file saved through UnifiedPathProvider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Web;
using System.Web.Hosting;
using System.Workflow.Runtime;
using EPiServer.Web.Hosting;
using EPiServer.WorkflowFoundation.Activities;

namespace CmsStandIn
{
    public class Global : HttpApplication
    {
        public static string PlugInType;
        public static string PlugInUrl;
        public static IDictionary<string, object> Parameters = new Dictionary<string, object>();
        public static readonly List<string> Log = new List<string>();
        private static object runtime;

        protected void Application_Start(object sender, EventArgs e)
        {
            HostingEnvironment.RegisterVirtualPathProvider(new UnifiedPathProvider("~/images", Server.MapPath("~/images")));
            UnifiedPathProvider.Saved += OnSaved;
            foreach (string dll in Directory.GetFiles(Server.MapPath("~/bin"), "*.dll"))
                FindPlugIn(dll);
            try
            {
                StartRuntime();
            }
            catch (Exception ex)
            {
                Write("The workflow runtime did not start: " + ex.Message);
            }
        }

        private static void StartRuntime()
        {
            var workflowRuntime = new WorkflowRuntime();
            workflowRuntime.WorkflowTerminated += (s, e) => Write("Workflow terminated: " + e.Exception.Message);
            workflowRuntime.StartRuntime();
            runtime = workflowRuntime;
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
            ((WorkflowRuntime)runtime).CreateWorkflow(Type.GetType(PlugInType, true), parameters).Start();
        }

        private static void Write(string line)
        {
            lock (Log)
                Log.Add(line);
        }

        // Reads the attribute from the assembly's metadata, so no type of it needs loading.
        private static void FindPlugIn(string dll)
        {
            using (var pe = new PEReader(File.OpenRead(dll)))
            {
                if (!pe.HasMetadata)
                    return;
                MetadataReader md = pe.GetMetadataReader();
                foreach (TypeDefinitionHandle handle in md.TypeDefinitions)
                {
                    TypeDefinition type = md.GetTypeDefinition(handle);
                    foreach (CustomAttributeHandle attributeHandle in type.GetCustomAttributes())
                    {
                        CustomAttribute attribute = md.GetCustomAttribute(attributeHandle);
                        if (attribute.Constructor.Kind != HandleKind.MemberReference)
                            continue;
                        EntityHandle parent = md.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent;
                        if (parent.Kind != HandleKind.TypeReference || md.GetString(md.GetTypeReference((TypeReferenceHandle)parent).Name) != "WorkflowPlugInAttribute")
                            continue;
                        PlugInType = md.GetString(type.Namespace) + "." + md.GetString(type.Name) + ", " + md.GetString(md.GetAssemblyDefinition().Name);
                        PlugInUrl = ReadUrl(md.GetBlobReader(attribute.Value));
                    }
                }
            }
        }

        private static string ReadUrl(BlobReader blob)
        {
            blob.ReadUInt16();
            for (int count = blob.ReadUInt16(); count > 0; count--)
            {
                blob.ReadByte();
                byte kind = blob.ReadByte();
                if (kind == (byte)SerializationTypeCode.Enum)
                    blob.ReadSerializedString();
                string name = blob.ReadSerializedString();
                if (kind != (byte)SerializationTypeCode.String)
                    blob.ReadInt32();
                else if (name == "Url")
                    return blob.ReadSerializedString();
                else
                    blob.ReadSerializedString();
            }
            return null;
        }
    }
}
