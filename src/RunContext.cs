using System;
using System.Collections.Generic;

namespace DO.Workflows
{
    /// <summary>
    /// Context of a workflow run.
    /// </summary>
    [Serializable]
    public class RunContext
    {
        /// <summary>
        /// Each subflow runs as its own run with its own RunID.
        /// </summary>
        private Guid _RunID;
        private List<GlobalVariable> _Vars;
        private bool _IsSubflow;

        /// <summary>
        /// RunID is different in each subflow. Actually a subflow is implemented in the form of an individual run.
        /// </summary>
        public Guid RunID
        {
            get { return _RunID; }
            set { _RunID = value; }
        }

        /// <summary>
        /// Global variables of the run.
        /// </summary>
        public List<GlobalVariable> Vars
        {
            get { return _Vars; }
            set { _Vars = value; }
        }

        public bool IsSubflow
        {
            get { return _IsSubflow; }
            set { _IsSubflow = value; }
        }

        public RunContext(Guid runID, bool subflow)
        {
            _RunID = runID;
            _IsSubflow = subflow;
            // This constructor always starts with an empty variable list.
            _Vars = new List<GlobalVariable>();
        }

        public RunContext(Guid runID, bool isSubFlow, List<GlobalVariable> vars)
        {
            _RunID = runID;
            _IsSubflow = isSubFlow;
            // The list is stored as given, so it can be null, and changes made by the caller show
            // up in this context.
            _Vars = vars;
        }
    }
}
