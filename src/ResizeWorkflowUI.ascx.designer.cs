using System.Web.UI;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace EPiServer.Labs.Workflows.ImageResize {
    /// <summary>
    ///Angreppspunkt för klassen ResizeWorkflowUI.
    ///</summary>
    public partial class ResizeWorkflowUI {
        
        /// <summary>
        ///Kontrollen VirtualPath.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.TextBox VirtualPath;
        
        /// <summary>
        ///Kontrollen IncludeSubfolders.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.CheckBox IncludeSubfolders;
        
        /// <summary>
        ///Kontrollen FileNameMask.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.TextBox FileNameMask;
        
        /// <summary>
        ///Kontrollen MaxWidth.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.TextBox MaxWidth;
        
        /// <summary>
        ///Kontrollen MaxHeight.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.TextBox MaxHeight;
        
        /// <summary>
        ///Kontrollen NewFileName.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.TextBox NewFileName;
        
        /// <summary>
        ///Kontrollen RequiredFieldValidator2.
        ///Automatiskt genererad fältdeklaration.
        ///</summary>
        /// <remarks>
        ///Automatiskt genererad fältdeklaration. Ändra fältdeklarationen till privat.
        ///</remarks>
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    }
}
