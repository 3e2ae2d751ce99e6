// Stand-in for the CMS: the settings page for the plug-in's start parameters, and a page that
// saves an uploaded file into a folder through UnifiedDirectory and UnifiedFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Web.Hosting;
using EPiServer.WorkflowFoundation.UI;

namespace CmsStandIn
{
    public class SettingsPage : Page
    {
        protected PlaceHolder Editor;
        protected Literal Stored;
        private IWorkflowStartParameterHandler handler;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Control control = LoadControl(Global.PlugInUrl);
            Editor.Controls.Add(control);
            handler = (IWorkflowStartParameterHandler)control;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // This stub passes Guid.Empty as the definition ID, where the CMS passes the ID of the
            // workflow definition being edited.
            if (!IsPostBack)
                handler.LoadStartParameters(Guid.Empty, new PageReference(), true, Global.Parameters);
        }

        protected void Save_Click(object sender, EventArgs e)
        {
            if (IsValid)
                Global.Parameters = handler.SaveStartParameters();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            foreach (KeyValuePair<string, object> parameter in Global.Parameters)
                Stored.Text += HttpUtility.HtmlEncode(string.Format("{0} ({1}) = {2}", parameter.Key, parameter.Value.GetType().Name, parameter.Value)) + "<br/>";
        }
    }

    public class UploadPage : Page
    {
        protected TextBox Folder;
        protected FileUpload Upload;
        protected Literal Log;

        protected void Save_Click(object sender, EventArgs e)
        {
            var directory = (UnifiedDirectory)HostingEnvironment.VirtualPathProvider.GetDirectory(Folder.Text);
            using (Stream stream = directory.CreateFile(Upload.FileName).Open(FileMode.Create))
                Upload.FileContent.CopyTo(stream);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            lock (Global.Log)
                foreach (string line in Global.Log)
                    Log.Text += HttpUtility.HtmlEncode(line) + "<br/>";
        }
    }
}
