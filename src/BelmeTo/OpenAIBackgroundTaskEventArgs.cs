using System;

namespace BelmeTo
{
	/// <summary>
	/// Tells which background task has finished.
	/// </summary>
	public class OpenAIBackgroundTaskEventArgs : EventArgs
	{
		public OpenAIBackgroundTaskEventArgs(string threadId)
		{
			this.ThreadId = threadId;
		}

		/// <summary>
		/// ThreadId of the task that raised the event.
		/// </summary>
		public string ThreadId { get; private set; }
	}
}
