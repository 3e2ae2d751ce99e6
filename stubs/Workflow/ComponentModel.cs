// Stand-in for WF3's System.Workflow.ComponentModel: activities, composites that run their children
// in order, and the condition that a branch tries.
using System.Collections.Generic;

namespace System.Workflow.ComponentModel
{
    public class Activity
    {
        public string Name { get; set; }

        internal virtual void Execute()
        {
        }
    }

    public class CompositeActivity : Activity
    {
        private readonly List<Activity> activities = new List<Activity>();

        public IList<Activity> Activities { get { return activities; } }

        protected bool CanModifyActivities { get; set; }

        internal override void Execute()
        {
            foreach (Activity activity in activities)
                activity.Execute();
        }
    }

    public abstract class ActivityCondition
    {
        internal abstract bool Evaluate(Activity activity);
    }
}
