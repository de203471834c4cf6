using EvveTia;
using System;
using System.Collections.Generic;
using System.Threading;
using ZallaFen.VBE;

namespace BelmeTo
{
	/// <summary>
	/// One request of a code or text job to the AI text service, run in the background so the
	/// host stays usable. Its events come on a worker thread.
	/// </summary>
	public class OpenAIBackgroundTask
	{
		#region events
		/// <summary>
		/// Raised when a request without streaming has its answer (or has failed, then Answer is
		/// empty and the reason is in Client.Errors).
		/// </summary>
		public event EventHandler<OpenAIBackgroundTaskEventArgs> OpenAIBackgroundTask_Finished;
		/// <summary>
		/// Raised for each block of a streamed answer.
		/// </summary>
		public event EventHandler<OpenAIBackgroundStreamTaskEventArgs> OpenAIBackgroundTaskChunk_Recieved;
		/// <summary>
		/// Raised once a streamed answer is complete.
		/// </summary>
		public event EventHandler<OpenAIBackgroundStreamTaskEventArgs> OpenAIBackgroundTaskStreaming_Finished;
		#endregion

		#region fields
		/// <summary>
		/// With alternatives the service is asked for this many choices: the answer and two others.
		/// </summary>
		private const int _alternativeChoices = 3;

		private readonly OpenAIApiClient _client;
		private string _threadId;
		private string _startMessage = "";
		private bool _useAlternative;
		#endregion

		#region constructors
		public OpenAIBackgroundTask(Setting settings)
		{
			this._client = new OpenAIApiClient(settings.OpenAIApiKey, settings.OpenAIOrganisation);
			this._client.Engine = settings.OpenAIDefaultCodeEngine;
			// The id is known before the start, so callers can file the task under it at once; a
			// stream start replaces it with the caller's id.
			this._threadId = Guid.NewGuid().ToString();

			this._client.OpenAIChunk_Recieved += this.Client_OpenAIChunk_Recieved;
			this._client.OpenAIStreaming_Finished += this.Client_OpenAIStreaming_Finished;
		}
		#endregion

		#region properties
		public OpenAIApiClient Client
		{
			get { return this._client; }
		}

		/// <summary>
		/// Identifies the task in the events of the task and of its client.
		/// </summary>
		public string ThreadId
		{
			get { return this._threadId; }
		}

		/// <summary>
		/// The text of the first choice.
		/// </summary>
		public string Answer { get; set; }

		/// <summary>
		/// The other choices, or null when there are none.
		/// </summary>
		public List<string> AlternativeAnswers { get; set; }

		/// <summary>
		/// What the caller needs when the answer arrives (e.g. "CodeCompletion").
		/// </summary>
		public object CurrentContext { get; set; }

		/// <summary>
		/// The code the answer may replace.
		/// </summary>
		public VBECodeSelection CurrentSelection { get; set; }

		/// <summary>
		/// Opens the conversation before the request, e.g. with code as context.
		/// </summary>
		public string StartMessage
		{
			set { this._startMessage = value; }
		}

		/// <summary>
		/// Asks the service for several choices, kept in AlternativeAnswers.
		/// </summary>
		public bool UseAlternative
		{
			set { this._useAlternative = value; }
		}

		public bool UseStreaming
		{
			set { this._client.UseStream = value; }
		}
		#endregion

		#region public functions
		/// <summary>
		/// Returns at once; OpenAIBackgroundTask_Finished follows with the answer.
		/// </summary>
		public void StartOpenAICompletitionTaskBackground(string message)
		{
			this._client.UseStream = false;
			this.PrepareRequest();

			Thread thread = new Thread(() => this.RunCompletion(message))
			{
				IsBackground = true
			};
			thread.Start();
		}

		/// <summary>
		/// Returns at once; the client streams on its own thread and the task passes its chunks on.
		/// </summary>
		public void StartOpenAICompletitionStreamBackground(string message, string id)
		{
			this._threadId = id;
			this._client.UseStream = true;
			this.PrepareRequest();
			this._client.StartCompletionResultStreamingTask(message, id);
		}
		#endregion

		#region private functions
		private void PrepareRequest()
		{
			if (this._useAlternative)
			{
				this._client.N = _alternativeChoices;
			}
			// Only an empty conversation gets the start message, so a second request of the same
			// task does not repeat it; a cleared conversation gets it again.
			if (!string.IsNullOrEmpty(this._startMessage) && this._client.Prompts.Count == 0 && this._client.Answers.Count == 0)
			{
				this._client.InsertPrompt(this._startMessage);
			}
		}

		private void RunCompletion(string message)
		{
			string answer = "";
			List<string> alternatives = null;
			try
			{
				OpenAIResponse response = this._client.GetCompletionResult(message);
				if (response != null && response.choices != null && response.choices.Length > 0)
				{
					answer = ChoiceText(response.choices[0]);
					if (this._useAlternative && response.choices.Length > 1)
					{
						alternatives = new List<string>();
						for (int i = 1; i < response.choices.Length; i++)
						{
							alternatives.Add(ChoiceText(response.choices[i]));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The finished event must still come, or the caller would wait for ever.
				this._client.Errors.Add(ex.Message);
			}

			this.AlternativeAnswers = alternatives;
			this.Answer = answer;
			this.OpenAIBackgroundTask_Finished?.Invoke(this, new OpenAIBackgroundTaskEventArgs(this._threadId));
		}

		/// <summary>
		/// Chat engines answer with a message, the instruct engine with text.
		/// </summary>
		private static string ChoiceText(OpenAIChoice choice)
		{
			if (!string.IsNullOrEmpty(choice.text))
			{
				return choice.text;
			}
			return choice.message != null ? choice.message.content ?? "" : "";
		}

		private void Client_OpenAIChunk_Recieved(object sender, OpenAIStreamingEventArgs e)
		{
			this.OpenAIBackgroundTaskChunk_Recieved?.Invoke(this, new OpenAIBackgroundStreamTaskEventArgs(e.Processor));
		}

		private void Client_OpenAIStreaming_Finished(object sender, OpenAIStreamingEventArgs e)
		{
			this.OpenAIBackgroundTaskStreaming_Finished?.Invoke(this, new OpenAIBackgroundStreamTaskEventArgs(e.Processor));
		}
		#endregion
	}
}
