using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace BelmeTo
{
	/// <summary>
	/// Reads a streamed answer of the AI text service (server-sent events, one "data: {json}" line
	/// per chunk, "data: [DONE]" at the end) and keeps the text of each choice so far.
	/// </summary>
	public class OpenAIStreamProcessor
	{
		#region fields
		private const string _dataPrefix = "data:";
		private const string _doneMarker = "[DONE]";

		private readonly bool _isChat;
		private readonly List<StringBuilder> _answerBuilders = new List<StringBuilder>();
		private readonly List<string> _finishedReasons = new List<string>();
		/// <summary>
		/// The blocks are cut by size, not by line, so the unfinished end of a block waits here for
		/// the next one.
		/// </summary>
		private string _pendingLine = "";
		private string _currentChunk = "";
		private bool _done;
		private volatile bool _cancelStream;
		#endregion

		#region constructors
		public OpenAIStreamProcessor(string engine)
		{
			// The same rule as the client's URL: chat engines answer with chat chunks, the instruct
			// engine and other names with completion chunks.
			string sEngine = engine ?? "";
			_isChat = (sEngine.Contains("gpt") || sEngine.StartsWith("o")) && sEngine != OpenAISupportedEngines.GPT35TurboInstruct;
		}
		#endregion

		#region properties
		/// <summary>
		/// One text per choice index, as far as it has arrived. Answers[0] always exists.
		/// </summary>
		public List<string> Answers
		{
			get
			{
				lock (_answerBuilders)
				{
					List<string> result = new List<string>();
					foreach (StringBuilder sb in _answerBuilders)
					{
						result.Add(sb.ToString());
					}
					if (result.Count == 0)
					{
						result.Add("");
					}
					return result;
				}
			}
		}

		/// <summary>
		/// The finish reason per choice index ("stop", "length"); empty while a choice is open.
		/// </summary>
		public List<string> FinishedReasons
		{
			get
			{
				lock (_answerBuilders)
				{
					return new List<string>(_finishedReasons);
				}
			}
		}

		/// <summary>
		/// The text the latest block added to the first answer.
		/// </summary>
		public string CurrentChunk
		{
			get { return _currentChunk; }
		}

		/// <summary>
		/// Set by the user interface; the client stops reading after the next block.
		/// </summary>
		public bool CancelStream
		{
			get { return _cancelStream; }
			set { _cancelStream = value; }
		}

		#endregion

		#region public functions
		/// <summary>
		/// Takes a raw block of the stream as it arrived. Complete lines are read at once; the
		/// unfinished last line is kept for the next block.
		/// </summary>
		public void AddChunk(string chunk)
		{
			StringBuilder added = new StringBuilder();
			string text = _pendingLine + (chunk ?? "");
			int start = 0;
			int newLine;
			while ((newLine = text.IndexOf('\n', start)) >= 0)
			{
				ReadLine(text.Substring(start, newLine - start).TrimEnd('\r'), added);
				start = newLine + 1;
			}
			_pendingLine = text.Substring(start);
			_currentChunk = added.ToString();
		}
		#endregion

		#region private functions
		private void ReadLine(string line, StringBuilder added)
		{
			if (_done || !line.StartsWith(_dataPrefix))
			{
				// Blank separators, comments and other fields of the event stream carry no text.
				return;
			}
			string data = line.Substring(_dataPrefix.Length).Trim();
			if (data == _doneMarker)
			{
				_done = true;
				return;
			}

			if (_isChat)
			{
				OpenAIResponseChunk chunk = JsonConvert.DeserializeObject<OpenAIResponseChunk>(data);
				if (chunk != null && chunk.choices != null)
				{
					foreach (OpenAIChunkChoice choice in chunk.choices)
					{
						AddText(choice.index, choice.delta != null ? choice.delta.content : null, choice.finish_reason, added);
					}
				}
			}
			else
			{
				OpenAIResponseCompletionChunk chunk = JsonConvert.DeserializeObject<OpenAIResponseCompletionChunk>(data);
				if (chunk != null && chunk.choices != null)
				{
					foreach (OpenAIChunkCompletionChoice choice in chunk.choices)
					{
						AddText(choice.index, choice.text, choice.finish_reason, added);
					}
				}
			}
		}

		private void AddText(int index, string text, string finishReason, StringBuilder added)
		{
			lock (_answerBuilders)
			{
				while (_answerBuilders.Count <= index)
				{
					_answerBuilders.Add(new StringBuilder());
				}
				if (!string.IsNullOrEmpty(text))
				{
					_answerBuilders[index].Append(text);
					if (index == 0)
					{
						added.Append(text);
					}
				}
				if (!string.IsNullOrEmpty(finishReason))
				{
					while (_finishedReasons.Count <= index)
					{
						_finishedReasons.Add("");
					}
					_finishedReasons[index] = finishReason;
				}
			}
		}
		#endregion
	}
}
