// Stand-in for the AI text service (OpenAI's HTTP protocol) on a loopback address.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace OpenAIServer
{
	/// <summary>
	/// Serves chat and legacy completions (streamed or not), the model list and the file storage.
	/// Start it in-process with Start(prefix), or run the exe with the prefix as argument.
	/// </summary>
	public class StandInServer
	{
		/// <summary>
		/// The models it answers for; any other model name is answered too.
		/// </summary>
		private static readonly string[] Models = { "gpt-3.5-turbo", "gpt-3.5-turbo-16k", "gpt-3.5-turbo-instruct", "gpt-4", "gpt-4-32k", "gpt-4-turbo", "gpt-4o", "gpt-4o-mini", "o1-preview", "o1-mini", "o3-mini" };

		/// <summary>
		/// Non-ASCII characters go out as UTF-8 bytes, as the service sends them, so a character
		/// can be split between two blocks of a stream.
		/// </summary>
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.Default };

		private readonly FileStore _files = new FileStore();
		private HttpListener _listener;
		private Thread _thread;
		private string _apiKey;
		private string _basePath = "/";

		/// <summary>
		/// The prefix it listens on, e.g. "http://127.0.0.1:5000/".
		/// </summary>
		public string Prefix { get; private set; }

		/// <summary>
		/// Listens on <paramref name="prefix"/> (it must end with "/"). Requests need a bearer key;
		/// with <paramref name="apiKey"/> given, only that key is accepted, as the service rejects a
		/// wrong key.
		/// </summary>
		public void Start(string prefix, string apiKey = null)
		{
			_apiKey = apiKey;
			_listener = new HttpListener();
			_listener.Prefixes.Add(prefix);
			_listener.Start();
			Prefix = prefix;
			_basePath = new Uri(prefix).AbsolutePath;
			_thread = new Thread(Listen) { IsBackground = true, Name = "OpenAIServer" };
			_thread.Start();
		}

		public void Stop()
		{
			if (_listener != null)
			{
				_listener.Close();
				_listener = null;
			}
		}

		private void Listen()
		{
			HttpListener listener = _listener;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					// Stop closes the listener while it waits.
					break;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				HttpListenerRequest request = context.Request;
				string path = request.Url.AbsolutePath;
				path = path.StartsWith(_basePath) ? path.Substring(_basePath.Length) : path.TrimStart('/');
				string[] parts = path.Trim('/').Split('/');

				string authorization = request.Headers["Authorization"] ?? "";
				string key = authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : "";
				if (key.Length == 0)
				{
					WriteError(response, 401, "You didn't provide an API key. Send it in the Authorization header as 'Bearer YOUR_KEY'.", "invalid_request_error", null);
					return;
				}
				if (_apiKey != null && key != _apiKey)
				{
					WriteError(response, 401, "Incorrect API key provided: " + key + ".", "invalid_request_error", "invalid_api_key");
					return;
				}

				if (parts.Length < 2 || parts[0] != "v1")
				{
					WriteError(response, 404, "Unknown request URL: " + request.HttpMethod + " /" + path, "invalid_request_error", "unknown_url");
				}
				else if (request.HttpMethod == "POST" && parts.Length == 3 && parts[1] == "chat" && parts[2] == "completions")
				{
					ChatCompletions(request, response);
				}
				else if (request.HttpMethod == "POST" && parts.Length == 4 && parts[1] == "engines" && parts[3] == "completions")
				{
					EngineCompletions(request, response, parts[2]);
				}
				else if (request.HttpMethod == "GET" && parts.Length == 2 && parts[1] == "models")
				{
					List<object> data = new List<object>();
					foreach (string model in Models)
					{
						// In this stub the list is fixed, with a fixed created time and owner. The
						// service lists the models that are available to the calling key.
						data.Add(new { id = model, @object = "model", created = 1700000000, owned_by = "stand-in" });
					}
					WriteJson(response, 200, new { @object = "list", data = data });
				}
				else if (parts[1] == "files")
				{
					Files(request, response, parts.Length > 2 ? parts[2] : null);
				}
				else
				{
					WriteError(response, 404, "Unknown request URL: " + request.HttpMethod + " /" + path, "invalid_request_error", "unknown_url");
				}
			}
			catch (JsonException ex)
			{
				WriteError(response, 400, "We could not parse the JSON body of your request: " + ex.Message, "invalid_request_error", null);
			}
			catch (Exception ex)
			{
				try
				{
					WriteError(response, 500, ex.Message, "server_error", null);
				}
				catch (Exception)
				{
					// The client went away while a stream was sent.
				}
			}
			finally
			{
				try
				{
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		#region completions
		private void ChatCompletions(HttpListenerRequest request, HttpListenerResponse response)
		{
			JObject body = JObject.Parse(ReadBody(request));
			// The model name is only echoed back and never checked. The service rejects a model it
			// does not know with an error.
			string model = (string)body["model"] ?? "";
			string message = null;
			JArray messages = body["messages"] as JArray;
			if (messages != null)
			{
				foreach (JToken m in messages)
				{
					if ((string)m["role"] == "user")
					{
						message = (string)m["content"];
					}
				}
			}
			// A message list without any user message is refused in this stub. The service also
			// accepts, for example, a conversation that holds only a system message.
			if (message == null)
			{
				WriteError(response, 400, "'messages' must contain at least one message with the role 'user'.", "invalid_request_error", null);
				return;
			}
			Answer(response, body, model, message, true);
		}

		private void EngineCompletions(HttpListenerRequest request, HttpListenerResponse response, string engine)
		{
			JObject body = JObject.Parse(ReadBody(request));
			string prompt = (string)body["prompt"];
			if (prompt == null)
			{
				WriteError(response, 400, "'prompt' is a required property.", "invalid_request_error", null);
				return;
			}
			Answer(response, body, engine, prompt, false);
		}

		/// <summary>
		/// Answers with n choices, in one JSON body or as server-sent events.
		/// </summary>
		private void Answer(HttpListenerResponse response, JObject body, string model, string message, bool chat)
		{
			// An n below 1 is raised to 1 here, where the service rejects it with an error.
			int n = Math.Max(1, (int?)body["n"] ?? 1);
			int? maxTokens = (int?)body["max_tokens"];
			bool stream = (bool?)body["stream"] ?? false;

			string[] texts = new string[n];
			string[] reasons = new string[n];
			for (int i = 0; i < n; i++)
			{
				texts[i] = AnswerComposer.Limit(AnswerComposer.Compose(message, i), maxTokens, out reasons[i]);
			}

			string id = (chat ? "chatcmpl-" : "cmpl-") + Guid.NewGuid().ToString("N");
			long created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!stream)
			{
				List<object> choices = new List<object>();
				for (int i = 0; i < n; i++)
				{
					choices.Add(chat
						? (object)new { index = i, message = new { role = "assistant", content = texts[i] }, finish_reason = reasons[i] }
						: new { text = texts[i], index = i, logprobs = (object)null, finish_reason = reasons[i] });
				}
				// The body carries no usage block with token counts, which the service includes in
				// a non-streamed completion.
				WriteJson(response, 200, new { id = id, @object = chat ? "chat.completion" : "text_completion", created = created, model = model, choices = choices });
				return;
			}

			response.StatusCode = 200;
			response.ContentType = "text/event-stream";
			response.SendChunked = true;
			Stream output = response.OutputStream;
			string kind = chat ? "chat.completion.chunk" : "text_completion";
			if (chat)
			{
				for (int i = 0; i < n; i++)
				{
					WriteEvent(output, new { id = id, @object = kind, created = created, model = model, choices = new[] { new { index = i, delta = (object)new { role = "assistant", content = "" }, finish_reason = (string)null } } });
				}
			}
			// The choices' pieces are sent in turn, as the service does with n > 1.
			List<string>[] pieces = new List<string>[n];
			int rounds = 0;
			for (int i = 0; i < n; i++)
			{
				pieces[i] = AnswerComposer.Chunks(texts[i]);
				rounds = Math.Max(rounds, pieces[i].Count);
			}
			for (int r = 0; r <= rounds; r++)
			{
				for (int i = 0; i < n; i++)
				{
					// A choice's last event, after its pieces, carries only the finish reason.
					if (r > pieces[i].Count)
					{
						continue;
					}
					string text = r < pieces[i].Count ? pieces[i][r] : null;
					string reason = r == pieces[i].Count ? reasons[i] : null;
					object choice = chat
						? (object)new { index = i, delta = text == null ? (object)new { } : new { content = text }, finish_reason = reason }
						: new { text = text ?? "", index = i, logprobs = (object)null, finish_reason = reason };
					WriteEvent(output, new { id = id, @object = kind, created = created, model = model, choices = new[] { choice } });
				}
			}
			WriteRaw(output, "data: [DONE]\n\n");
		}
		#endregion

		#region files
		private void Files(HttpListenerRequest request, HttpListenerResponse response, string id)
		{
			if (id == null && request.HttpMethod == "GET")
			{
				WriteJson(response, 200, new { @object = "list", data = _files.List() });
			}
			else if (id == null && request.HttpMethod == "POST")
			{
				string contentType = request.ContentType ?? "";
				int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
				if (!contentType.StartsWith("multipart/form-data") || at < 0)
				{
					WriteError(response, 400, "Files are uploaded as multipart/form-data.", "invalid_request_error", null);
					return;
				}
				string boundary = contentType.Substring(at + 9).Trim('"');
				byte[] body;
				using (MemoryStream buffer = new MemoryStream())
				{
					request.InputStream.CopyTo(buffer);
					body = buffer.ToArray();
				}
				string purpose = null;
				string fileName = null;
				byte[] content = null;
				foreach (Tuple<string, string, byte[]> part in FileStore.ParseMultipart(body, boundary))
				{
					if (part.Item1 == "purpose")
					{
						purpose = Encoding.UTF8.GetString(part.Item3);
					}
					else if (part.Item1 == "file")
					{
						fileName = part.Item2;
						content = part.Item3;
					}
				}
				// Any non-empty purpose is accepted here, while the service rejects a purpose it
				// does not know.
				if (content == null || string.IsNullOrEmpty(purpose))
				{
					WriteError(response, 400, "An upload needs the fields 'file' and 'purpose'.", "invalid_request_error", null);
					return;
				}
				WriteJson(response, 200, _files.Add(fileName, purpose, content).ToJson());
			}
			else if (id != null && request.HttpMethod == "DELETE" && _files.Delete(id))
			{
				WriteJson(response, 200, new { id = id, @object = "file", deleted = true });
			}
			else if (id != null)
			{
				// A GET for one file id, or for that file's content, also ends here with 404. The
				// service returns the file object or its bytes for those requests.
				WriteError(response, 404, "No such File object: " + id, "invalid_request_error", null);
			}
			else
			{
				WriteError(response, 405, "Method not allowed: " + request.HttpMethod, "invalid_request_error", null);
			}
		}
		#endregion

		#region writing
		private static string ReadBody(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		private static void WriteJson(HttpListenerResponse response, int status, object value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, JsonSettings));
			response.StatusCode = status;
			response.ContentType = "application/json";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private static void WriteError(HttpListenerResponse response, int status, string message, string type, string code)
		{
			WriteJson(response, status, new { error = new { message = message, type = type, param = (string)null, code = code } });
		}

		private static void WriteEvent(Stream output, object value)
		{
			WriteRaw(output, "data: " + JsonConvert.SerializeObject(value, JsonSettings) + "\n\n");
		}

		private static void WriteRaw(Stream output, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			output.Write(bytes, 0, bytes.Length);
			output.Flush();
		}
		#endregion
	}
}
