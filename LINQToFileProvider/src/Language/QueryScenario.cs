#region Using
using System;
using System.Collections.Generic;
using Clarion; 
#endregion
namespace LINQToFileProvider.Language
{
    /// <summary>
    /// The runtime state of an evaluated query.
    /// </summary>
    internal class QueryScenario
    {
        /// <summary>
        /// One step in the navigation of a Clarion View
        /// </summary>
        private class ScenarioStep
        {
            #region Constructor
            /// <summary>
            /// Create
            /// </summary>
            public ScenarioStep(string filter)
            {
                m_filter = filter;
            } 
            #endregion

            #region Properties

            private string m_filter;
            /// <summary>
            /// Current View Filter
            /// </summary>
            public string Filter
            {
                get { return m_filter; }
            }

            private ClaString m_position;
            /// <summary>
            /// View Position
            /// </summary>
            public ClaString Position
            {
                get { return m_position; }
                set { m_position = value; }
            }
            #endregion
        }

        #region Constructor

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="view">Clarion View</param>
        /// <param name="fields">List of fields to be retrieved from a record</param>
        /// <param name="groupings">GroupingItems used for SkipWhile/TakeWhile filters</param>
        /// <param name="skip">Skip Scenario</param>
        /// <param name="take">Take Scenario</param>
        public QueryScenario(CView view, Dictionary<string, Delegate> fields, List<GroupingItem> groupings, 
                                                            SkipScenario skip, TakeScenario take)
        {
            m_view = view;
            m_fields = fields;
            if (groupings != null && groupings.Count != 0)
                m_groupingFilter = new GroupingFilter(groupings);
            m_skip = skip;
            m_take = take;
        }
        #endregion

        #region Properties

        private bool m_eof;
        private CView m_view;

        private Dictionary<string, Delegate> m_fields = new Dictionary<string, Delegate>();

        private SkipScenario m_skip;
        private TakeScenario m_take;

        private string currentFilter;
        private string initialFilter;

        private ClaString m_curPosition;

        private Dictionary<int, ScenarioStep> m_steps = new Dictionary<int, ScenarioStep>();
        private int m_currentStepIndex;
        private ScenarioStep m_currentStepInstance;
        GroupingFilter m_groupingFilter;

        #endregion

        #region Code

        /// <summary>
        /// Return the delegate used for retrieving a field of a record
        /// </summary>
        /// <param name="name">Field Name</param>
        /// <returns>The delegate or null</returns>
        public Delegate GetFieldFunction(string name)
        {
            Delegate func;
            m_fields.TryGetValue(name, out func);
            return func;
        }

        /// <summary>
        /// Open the Clarion View
        /// </summary>
        /// <returns>ERRORCODE</returns>
        public int OpenView()
        {
            RTLProcs.OPEN(m_view);
            if (RTLProcs.ERRORCODE() != 0)
            {
                return RTLProcs.ERRORCODE();
            }
            RTLProcs.SET(m_view);
            if (RTLProcs.ERRORCODE() != 0)
            {
                return RTLProcs.ERRORCODE();
            }
            // The initial filter is saved before skipping, so Reset can restore it.
            initialFilter = FileUtils.GetViewFilter(m_view);
            ProcessSkip();
            return RTLProcs.ERRORCODE();
        }

        /// <summary>
        /// Close the Clarion View (releases all resources consumed)
        /// </summary>
        /// <returns>ERRORCODE</returns>
        public int CloseView()
        {
            RTLProcs.CLOSE(m_view);
            return RTLProcs.ERRORCODE();
        }

        /// <summary>
        /// Reset the view to the current position
        /// </summary>
        public bool RegetView()
        {
            if (m_currentStepInstance == null || m_currentStepInstance.Position == null)
                return false;
            RTLProcs.REGET(m_view, m_curPosition);
            return (RTLProcs.ERRORCODE() == 0);
        }

        /// <summary>
        /// Move to the next record. 
        /// If a GroupingFilter than has eof/bof then this will switch the filter and move on.
        /// </summary>
        public bool MoveNext()
        {
            return MoveNext(true);
        }

        /// <summary>
        /// Move to the next record
        /// </summary>
        public bool MoveNext(bool checkTake)
        {
            // Step indexes start at 1. Each step keeps the filter and position it was visited
            // with, so moving back can restore them.
            m_currentStepIndex++;

            if (!m_steps.ContainsKey(m_currentStepIndex))
            {
                // A new step takes the grouping filter if one was set, or else the initial filter.
                string filter = string.IsNullOrEmpty(currentFilter) ? initialFilter : currentFilter;

                ScenarioStep newStep = new ScenarioStep(filter);

                m_steps.Add(m_currentStepIndex, newStep);
            }

            m_currentStepInstance = m_steps[m_currentStepIndex];

            SetViewFilter();

            // The position before the move is restored if the move hits RecordNotAvailable.
            ClaString tmpCurPos = m_curPosition;
            RTLProcs.NEXT(m_view);
            if (RTLProcs.ERRORCODE() != 0)
            {
                return false;
            }
            m_curPosition = RTLProcs.POSITION(m_view);

            m_currentStepInstance.Position = m_curPosition;

            // The take predicate is checked before the counter moves, so the counter counts only
            // the records accepted.
            if (checkTake && !CanTake())
                return false;

            int code = RTLProcs.ERRORCODE();
            if (ContainsError(code))
            {
                m_curPosition = tmpCurPos;
            }

            if (checkTake && m_take != null)
                m_take.Increment();

            return code == 0;
        }

        /// <summary>
        /// Move to the previous record
        /// </summary>
        public bool MovePrevious()
        {
            return MovePrevious(true);
        }

        /// <summary>
        /// Move to the previous record
        /// </summary>
        public bool MovePrevious(bool checkTake)
        {
            m_currentStepIndex--;
            // Step 0 and unvisited steps cannot be entered, so the first step cannot be moved back
            // past.
            if (m_currentStepIndex <= 0 || !m_steps.ContainsKey(m_currentStepIndex))
            {
                return false;
            }

            m_currentStepInstance = m_steps[m_currentStepIndex];
            SetViewFilter();
            ClaString tmpCurPos = m_curPosition;
            RTLProcs.PREVIOUS(m_view);
            m_curPosition = RTLProcs.POSITION(m_view);

            m_currentStepInstance.Position = m_curPosition;

            if (checkTake && !CanTake())
                return false;

            int code = RTLProcs.ERRORCODE();
            if (ContainsError(code))
            {
                m_curPosition = tmpCurPos;
            }

            if (checkTake && m_take != null)
                m_take.Decrement();

            return code == 0;
        }

        /// <summary>
        /// Check the TakeWhile scenario if present else return true
        /// </summary>
        public bool CanTake()
        {
            if (m_eof)
                return false;

            if (m_take == null)
                return true;

            return m_take.CanTake();
        }

        /// <summary>
        /// Evaluate the Skip Scenario
        /// </summary>
        private void ProcessSkip()
        {
            if (m_skip != null)
                m_eof = !m_skip.Skip(m_view, this);
        }

        /// <summary>
        /// Increment the filter if a GroupingFilter is present
        /// </summary>
        private void IncrementGroupingFilter()
        {
            if (m_groupingFilter == null)
                return;

            string viewFilter = FileUtils.GetViewFilter(m_view);
            string newFilter = m_groupingFilter.Increment(m_view, viewFilter);
            currentFilter = newFilter;
        }

        /// <summary>
        /// Apply the filter to the view
        /// </summary>
        private void SetViewFilter()
        {
            // The filter is applied only when grouping is active; otherwise the view keeps its own
            // filter.
            if (m_currentStepInstance != null && !String.IsNullOrEmpty(m_currentStepInstance.Filter) && m_groupingFilter != null)
            {
                m_view.SetProperty(PROP.FILTER, 0, m_currentStepInstance.Filter);
                RTLProcs.SET(m_view);
            }
        }

        /// <summary>
        /// True if code is '33' : eof or bof
        /// </summary>
        private bool ContainsError(int code)
        {
            // Any code other than RecordNotAvailable, including 0, moves the grouping filter to
            // its next value.
            ErrorCode errorCode = (ErrorCode)code;
            if (errorCode == ErrorCode.RecordNotAvailable)
            {
                Reset();
                return true;
            }
            else
            {
                IncrementGroupingFilter();
                return false;
            }
        }

        /// <summary>
        /// Reset to the intial filter
        /// </summary>
        private void Reset()
        {
            if (!String.IsNullOrEmpty(initialFilter))
            {
                m_view.SetProperty(PROP.FILTER, 0, initialFilter);
            }
            RTLProcs.SET(m_view);
            // Resets to step 1, not 0, so the next MoveNext starts from step 2, which is kept in
            // the step map.
            m_currentStepIndex = 1;
        }
        #endregion
    }
}
