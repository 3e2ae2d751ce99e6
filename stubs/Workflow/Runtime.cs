// Stand-in for WF3's System.Workflow.Runtime: creates a workflow with its parameters set as properties
// and runs it on the thread pool, raising WorkflowTerminated when it throws.
using System.Collections.Generic;
using System.Threading;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public class WorkflowRuntime
    {
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        // Nothing to start: each workflow runs on the thread pool.
        public void StartRuntime()
        {
        }

        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            var workflow = (Activity)Activator.CreateInstance(workflowType);
            foreach (KeyValuePair<string, object> argument in namedArgumentValues)
                workflowType.GetProperty(argument.Key).SetValue(workflow, argument.Value, null);
            return new WorkflowInstance(this, workflow);
        }

        internal void Run(Activity workflow)
        {
            try
            {
                workflow.Execute();
            }
            catch (Exception ex)
            {
                if (WorkflowTerminated != null)
                    WorkflowTerminated(this, new WorkflowTerminatedEventArgs { Exception = ex });
            }
        }
    }

    public class WorkflowInstance
    {
        private readonly WorkflowRuntime runtime;
        private readonly Activity workflow;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity workflow)
        {
            this.runtime = runtime;
            this.workflow = workflow;
        }

        public void Start()
        {
            ThreadPool.QueueUserWorkItem(state => runtime.Run(workflow));
        }
    }

    public class WorkflowTerminatedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }
}
