/*
 * Wraps a BackgroundWorker so a wizard task running in DoWork can report progress, record
 * problems, respond to cancellation and ask the user questions. The worker's ProgressChanged and
 * RunWorkerCompleted events are raised again with this object as sender. Each progress report also
 * passes this object as the user state, so handlers read Message, PercentComplete and Problems
 * from it. Prompt and ShowCustomDialog move onto the parent form's thread before showing a dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SyriRen.Werks.FirstRunWizard
{
	class TaskStatus : ITaskStatus
	{
		private Form m_parent = null;
		private System.ComponentModel.BackgroundWorker m_worker = null;
		private System.ComponentModel.DoWorkEventArgs m_doWorkArgs = null;

		/// <summary>
		/// Must receive the same worker and DoWork arguments as the running task, because
		/// cancellation is acknowledged through these arguments.
		/// </summary>
		public TaskStatus(Form parent, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs args)
		{
			m_parent = parent;
			m_worker = worker;
			m_doWorkArgs = args;
			m_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(m_worker_ProgressChanged);
			m_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(m_worker_RunWorkerCompleted);
			Problems = new List<TaskProblem>();

			// Identity scale by default. A caller can replace it to map a sub-task's 0 to 100 into
			// a slice of overall progress; for example p => 50 + p / 2 turns 40 into 70.
			ScaleProgress = delegate(int p)
			{
				return p;
			};
		}

		void m_worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			var h = ProgressChanged;
			if (h != null)
			{
				h(this, e);
			}
		}

		private void m_worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			var h = TaskCompleted;
			if (h != null)
			{
				h(this, e);
			}
		}

		#region Public Properties

		public int PercentComplete { get; set; }
		public string Message { get; set; }
		public List<TaskProblem> Problems { get; set; }

		public event EventHandler<System.ComponentModel.ProgressChangedEventArgs> ProgressChanged;
		public event EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs> TaskCompleted;

		public ProgressScaleDelegate ScaleProgress { get; set; }

		#endregion Public Properties

		#region Public Methods

		public void ReportProgress(string message, int percentComplete)
		{
			// Scaling happens before storing, so PercentComplete holds the value listeners see.
			PercentComplete = ScaleProgress(percentComplete);
			Message = message;
			m_worker.ReportProgress(PercentComplete, this);
		}

		public void ReportProblem(TaskProblem problem)
		{
			// Locked because the list is filled on the worker thread while listeners may read it.
			// The report reuses the last percentage, so only the problem list changes.
			lock (Problems)
				Problems.Add(problem);
			m_worker.ReportProgress(PercentComplete, this);
		}

		public void CancelAsync()
		{
			m_worker.CancelAsync();
		}

		public bool CancelPending { get { return m_worker.CancellationPending; } }

		public void CancelAcknowledged()
		{
			// Setting Cancel marks the completed event as cancelled. Call it from DoWork after
			// seeing CancelPending and before returning.
			m_doWorkArgs.Cancel = true;
		}

		#endregion Public Methods

		private delegate string PromptDelegate(string caption, string description, string label);
		public String Prompt(string caption, string description, string label)
		{
			// When called from the worker thread, this re-enters itself on the parent form's
			// thread and blocks until the user closes the prompt.
			if ( m_parent.InvokeRequired )
				return m_parent.Invoke( new PromptDelegate(Prompt), caption, description, label ) as String;

			using (TaskPrompt prompt = new TaskPrompt())
			{
				prompt.Caption = caption;
				prompt.Description = description;
				prompt.Label = label;
				DialogResult result = prompt.ShowDialog(m_parent);
				// Any result but OK returns null, so callers treat null as the user declining.
				if (result == System.Windows.Forms.DialogResult.OK)
					return prompt.Result;
				else
					return null;
			}
		}

		private delegate DialogResult ShowCustomDialogDelegate(CustomDialog whichDialog);
		public DialogResult ShowCustomDialog(CustomDialog whichDialog)
		{
			if (m_parent.InvokeRequired)
				return (DialogResult)m_parent.Invoke(new ShowCustomDialogDelegate(ShowCustomDialog), whichDialog);

			switch(whichDialog)
			{
				case CustomDialog.SecurityKeyMismatchRetryDialog:
				{
					SecurityKeyMismatchRetryDialog form = new SecurityKeyMismatchRetryDialog();
					return form.ShowDialog(m_parent);
				}
			}

			// Dialog values without a case here return None.
			return DialogResult.None;
		}

		public bool IssuePasswordMismatchWarning()
		{
			return G.BkgdErrorChecker.IssuePasswordMismatchWarning();
		}
	}

}
