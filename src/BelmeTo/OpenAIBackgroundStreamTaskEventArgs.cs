using System;

namespace BelmeTo
{
	/// <summary>
	/// Carries the stream processor of a streaming background task, with its answers so far.
	/// </summary>
	public class OpenAIBackgroundStreamTaskEventArgs : EventArgs
	{
		public OpenAIBackgroundStreamTaskEventArgs(OpenAIStreamProcessor processor)
		{
			this.Processor = processor;
		}

		public OpenAIStreamProcessor Processor { get; private set; }
	}
}
