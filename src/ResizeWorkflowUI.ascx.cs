/*
 * Editor control for the workflow's start settings. LoadStartParameters copies stored values into
 * the text boxes and checkbox, and SaveStartParameters reads them back into a dictionary whose
 * keys match ResizeImage's property names.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.WorkflowFoundation.UI;
using EPiServer;
using EPiServer.WorkflowFoundation;

namespace EPiServer.Labs.Workflows.ImageResize
{
    public partial class ResizeWorkflowUI : System.Web.UI.UserControl, IWorkflowStartParameterHandler
    {
        /// <summary>
        /// A key missing from parameters leaves its control unchanged. A stored value that is not a
        /// string becomes null through the as cast.
        /// </summary>
        public void LoadStartParameters(Guid definitionId, PageReference pageLink, bool definitionMode, IDictionary<string, object> parameters)
        {
            if (parameters.ContainsKey("VirtualPath"))
            {
                VirtualPath.Text = parameters["VirtualPath"] as string;
            }
            if (parameters.ContainsKey("FileNameMask"))
            {
                FileNameMask.Text = parameters["FileNameMask"] as string;
            }
            if (parameters.ContainsKey("MaxWidth"))
            {
                MaxWidth.Text = parameters["MaxWidth"] as string;
            }
            if (parameters.ContainsKey("MaxHeight"))
            {
                MaxHeight.Text = parameters["MaxHeight"] as string;
            }
            if (parameters.ContainsKey("IncludeSubFolders"))
            {
                // SaveStartParameters stores this value as a boolean, so it is unboxed directly
                // rather than parsed.
                IncludeSubfolders.Checked = (bool)(parameters["IncludeSubFolders"]);
            }
            if (parameters.ContainsKey("NewFileName"))
            {
                NewFileName.Text = parameters["NewFileName"] as string;
            }
        }

        public IDictionary<string, object> SaveStartParameters()
        {
            
            
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // ResolveUrl turns an app-relative path such as ~/images into a rooted URL before it
            // is stored, and ResizeImage compares file paths against that stored value.
            dictionary.Add("VirtualPath", ResolveUrl(VirtualPath.Text));
            dictionary.Add("FileNameMask", FileNameMask.Text);
            // Width and height are stored as raw text. ResizeImage parses them with int.Parse, and
            // an empty value means no limit.
            dictionary.Add("MaxWidth", MaxWidth.Text);
            dictionary.Add("MaxHeight", MaxHeight.Text);
            dictionary.Add("IncludeSubFolders", IncludeSubfolders.Checked);
            dictionary.Add("NewFileName", NewFileName.Text);
            
            return dictionary;
        }
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
