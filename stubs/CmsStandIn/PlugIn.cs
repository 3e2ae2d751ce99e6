// Stand-in for the CMS: the plug-in attribute by which the host finds a workflow and its editor control.
using System;

namespace EPiServer.PlugIn
{
    public enum PlugInArea { None }

    [AttributeUsage(AttributeTargets.Class)]
    public class WorkflowPlugInAttribute : Attribute
    {
        public PlugInArea Area { get; set; }
        public string Url { get; set; }
    }
}
