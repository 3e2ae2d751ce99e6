// Stand-in for WF3's System.Workflow.Activities: the sequential workflow, the if-else activity and its
// branches, the code activity and the code condition.
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    public class SequentialWorkflowActivity : CompositeActivity
    {
    }

    public class IfElseBranchActivity : CompositeActivity
    {
        public ActivityCondition Condition { get; set; }
    }

    // Runs the first branch whose condition is missing or true.
    public class IfElseActivity : CompositeActivity
    {
        internal override void Execute()
        {
            foreach (IfElseBranchActivity branch in Activities)
            {
                if (branch.Condition == null || branch.Condition.Evaluate(branch))
                {
                    branch.Execute();
                    return;
                }
            }
        }
    }

    public class CodeActivity : Activity
    {
        public event EventHandler ExecuteCode;

        internal override void Execute()
        {
            if (ExecuteCode != null)
                ExecuteCode(this, EventArgs.Empty);
        }
    }

    public class ConditionalEventArgs : EventArgs
    {
        public bool Result { get; set; }
    }

    public class CodeCondition : ActivityCondition
    {
        public event EventHandler<ConditionalEventArgs> Condition;

        internal override bool Evaluate(Activity activity)
        {
            var args = new ConditionalEventArgs();
            if (Condition != null)
                Condition(activity, args);
            return args.Result;
        }
    }
}
