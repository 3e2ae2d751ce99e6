using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;


namespace EPiServer.Labs.Workflows.ImageResize
{
    partial class ResizeImage
    {
        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("", "")]
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.Activities.CodeCondition codecondition1 = new System.Workflow.Activities.CodeCondition();
            this.Resize = new System.Workflow.Activities.CodeActivity(); 
            this.No = new System.Workflow.Activities.IfElseBranchActivity();
            this.Yes = new System.Workflow.Activities.IfElseBranchActivity();
            this.ShouldResize = new System.Workflow.Activities.IfElseActivity();
            // 
            // Resize
            // 
            this.Resize.Name = "Resize";
            this.Resize.ExecuteCode += new System.EventHandler(this.codeActivity1_ExecuteCode);
            // 
            // No
            // 
            this.No.Name = "No";
            // 
            // Yes
            // 
            this.Yes.Activities.Add(this.Resize);
            codecondition1.Condition += new EventHandler<ConditionalEventArgs>(ShouldResizeImage);
            this.Yes.Condition = codecondition1;
            this.Yes.Name = "Yes";
            // 
            // ShouldResize
            // 
            this.ShouldResize.Activities.Add(this.Yes);
            this.ShouldResize.Activities.Add(this.No);
            this.ShouldResize.Name = "ShouldResize";
            // 
            // ResizeImage
            // 
            this.Activities.Add(this.ShouldResize);
            this.Name = "ResizeImage";
            this.CanModifyActivities = false;

        }

        #endregion

        private CodeActivity Resize;
        private IfElseBranchActivity No;
        private IfElseBranchActivity Yes;
        private IfElseActivity ShouldResize;
    }
}
