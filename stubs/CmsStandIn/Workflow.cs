// Stand-in for the CMS: the file-save event arguments and the start-parameter editor interface.
using System;
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.WorkflowFoundation.Activities
{
    public class WorkflowFileSystemEventArgs : EventArgs
    {
        public string VirtualPath { get; set; }
        public string NewVirtualPath { get; set; }
    }
}

namespace EPiServer.WorkflowFoundation.UI
{
    public interface IWorkflowStartParameterHandler
    {
        void LoadStartParameters(Guid definitionId, PageReference pageLink, bool definitionMode, IDictionary<string, object> parameters);
        IDictionary<string, object> SaveStartParameters();
    }
}

namespace EPiServer.Core
{
    /// <summary>
    /// Empty in this stub, unlike EPiServer's PageReference, which carries a page ID.
    /// </summary>
    public class PageReference
    {
    }
}
