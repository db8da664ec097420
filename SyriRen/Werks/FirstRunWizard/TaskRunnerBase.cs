/*
 * Base for wizard pages that run one ITask. Run subscribes to the ITaskStatus's progress and
 * completion events, marks the page busy, and runs the subclass's task from GetTask on the calling
 * thread. Progress events turn the percentage into a 0 to 1 fraction, copy the message, and move
 * queued problems into Problems. On completion, any error or problem shows retry instead of
 * progress. Initialize resets the display, and Terminate asks the last status to cancel.
 */
using System.ComponentModel;
using System.Threading;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
	public abstract class TaskRunnerBase : ObservableObject, ITaskRunner
	{
		private ITaskStatus m_taskStatus;
		private bool m_isBusy;
		private float m_progressPercent;
		private string m_progressMessage;
		private bool m_showProgress;
		private bool m_showRetry;


		public TaskRunnerBase()
		{
			Problems = new BindingList<TaskProblem>();
		}

		#region ITaskRunner Members

		public virtual void Initialize()
		{
			ProgressPercent = 0.0f;
			ShowProgress = true;
			ShowRetry = false;
			Problems.Clear();
		}

		public virtual void Terminate()
		{
			// Before any Run there is no status to cancel.
			if (m_taskStatus != null)
			{
				m_taskStatus.CancelAsync();
			}
		}

		public void Run(ITaskStatus taskStatus)
		{
			m_taskStatus = taskStatus;
			taskStatus.ProgressChanged += ProgressChanged;
			taskStatus.TaskCompleted += RunCompleted;
			IsBusy = true;
			// Synchronous: returns only when the task's Run does.
			GetTask().Run(taskStatus);
		}
		#endregion

		#region Observable Properties

		public bool IsBusy
		{
			get { return m_isBusy; }
			set
			{
				if (m_isBusy != value)
				{
					m_isBusy = value;
					RaisePropertyChangedEvent("IsBusy");
				}
			}
		}

		public System.Threading.Tasks.TaskStatus Status
		{
			get;
			protected set;
		}
		#endregion

		protected virtual void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Example: 49 becomes 0.49.
			ProgressPercent = e.ProgressPercentage / 100.0f;
			// This TaskStatus carries Message and Problems; it is not the System.Threading.Tasks
			// type used by Status.
			var status = e.UserState as TaskStatus;
			if (status != null)
			{
				ProgressMessage = status.Message;
				var gotLock = false;
				try
				{
					// The ref flag lets finally release only a lock that was actually taken. Each
					// problem is moved and the source list is emptied, so each is added once.
					Monitor.Enter(status.Problems, ref gotLock);
					foreach (var problem in status.Problems)
					{
						Problems.Add(problem);
					}
					status.Problems.Clear();
				}
				finally
				{
					if (gotLock)
					{
						Monitor.Exit(status.Problems);
					}
				}
			}
		}

		protected virtual void RunCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Counts as an error when the worker reported an exception or any problem was
			// collected during the run.
			var error = e.Error != null || Problems.Count != 0;
			ProgressPercent = 100.0f;
			ShowProgress = !error;
			ShowRetry = error;
			IsBusy = false;
		}

		#region Observable Properties
		public float ProgressPercent
		{
			get { return m_progressPercent; }
			set
			{
				if (m_progressPercent != value)
				{
					m_progressPercent = value;
					RaisePropertyChangedEvent("ProgressPercent");
				}
			}
		}

		public string ProgressMessage
		{
			get { return m_progressMessage; }
			set
			{
				if (m_progressMessage != value)
				{
					m_progressMessage = value;
					RaisePropertyChangedEvent("ProgressMessage");
				}
			}
		}

		public bool ShowProgress
		{
			get { return m_showProgress; }
			set
			{
				if (m_showProgress != value)
				{
					m_showProgress = value;
					RaisePropertyChangedEvent("ShowProgress");
				}
			}
		}

		public bool ShowRetry
		{
			get { return m_showRetry; }
			set
			{
				if (m_showRetry != value)
				{
					m_showRetry = value;
					RaisePropertyChangedEvent("ShowRetry");
				}
			}
		}

		public BindingList<TaskProblem> Problems { get; set; }
		#endregion

		protected abstract ITask GetTask();
	}
}
