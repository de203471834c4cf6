/*
 * Sends chat and legacy completion requests to the OpenAI HTTP API, and lists models, lists files,
 * uploads files and deletes files, using HttpWebRequest and WebClient. Earlier prompts and answers
 * are kept in _prompts and _answers, and GetRequestBody replays them into every chat request, so
 * the order of completion calls shapes the next request. The streaming path reads the reply in
 * 1024-byte blocks and feeds them to an OpenAIStreamProcessor, raising one event per block and one
 * at the end. It can run on a background thread that gets its prompt and id through shared fields.
 * Most failures become text in Errors instead of exceptions, and the classes after the client are
 * JSON shapes for Newtonsoft.Json.
 */
using Newtonsoft.Json;
using ZallaFen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

using System.Text.RegularExpressions;
using System.IO;

namespace BelmeTo
{
    public class OpenAIApiClient
    {
        #region events
        /// <summary>
        /// Raised after each block of the streamed reply, on the thread doing the reading, which is
        /// a background thread when StartCompletionResultStreamingTask is used.
        /// </summary>
        public event EventHandler<OpenAIStreamingEventArgs> OpenAIChunk_Recieved;
        public event EventHandler<OpenAIStreamingEventArgs> OpenAIStreaming_Finished;
        #endregion

        #region fields
        /// <summary>
        /// Read once per instance; every endpoint path is appended directly, as in "v1/files", so a
        /// custom value needs a trailing slash like the default.
        /// </summary>
        private readonly string _baseUrl = Environment.GetEnvironmentVariable("OPENAI_BASE_URL") ?? "https://api.openai.com/";
        private readonly string _apiKey;
        private readonly string _organization;

        /// <summary>
        /// JSON template for the legacy completions endpoint. The placeholders are replaced as
        /// text, so the prompt goes in as a complete JSON string, quotes included.
        /// </summary>
        private readonly string _requestBodyTextCompletition = "{\"prompt\": {prompt}, \"temperature\": {temperature}, \"max_tokens\": {maxTokens}, \"stream\": {stream}}";

        /// <summary>
        /// Holds the finish_reason of the last completion. Failure paths set it to "stop", so
        /// LastPromptComplete is also true after an error.
        /// </summary>
        private string _sLastFinisedReason = "";
        /// <summary>
        /// Goes into each URL as "v" plus the number, so 1 yields ".../v1/chat/completions".
        /// </summary>
        private int _version = 1;
        private int _maxTokens = 2500;
        private Double _temperature = 0.5;
        private int _topP = 1;
        private int _n = 1;
        private bool _useStreaming = false;
        private string _engine = "gpt-3.5-turbo";

        /// <summary>
        /// Conversation history that GetRequestBody turns into chat messages. Completion calls
        /// append to it, and so do InsertPrompt and InsertAnswer.
        /// </summary>
        private List<string> _prompts = new List<string>();
        private List<string> _answers = new List<string>();
        private List<string> _errors = new List<string>();
        /// <summary>
        /// Every completion request body is added here before it is sent. _responses receives every
        /// text GetResponse returns plus each streamed answer. ClearPromptsAndAnswers leaves both
        /// lists untouched.
        /// </summary>
        private List<string> _requests = new List<string>();
        private List<string> _responses = new List<string>();

		/// <summary>
		/// A null value means not loaded yet. The Engines and Files properties fill these lazily,
		/// and UploadFile and DeleteFile reset _files to null to force a reload.
		/// </summary>
		private List<OpenAIEngine> _engines;
        private List<OpenAIFile> _files;

        /// <summary>
        /// Hand-off fields for the background streaming thread, which reads them only when it
        /// starts running.
        /// </summary>
        private string _streamingPrompt = "";
        private string _streamingId = "";
        #endregion

        #region constructors
        public OpenAIApiClient(string apiKey, string organization)
        {
            _apiKey = apiKey;
            _organization = organization;

            RoutinesWin32.PrepareWebClientForSSL();
        }
        #endregion

        #region properties
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string Engine
        {
            get { return _engine; }
            set { _engine = value; }
        }

        public int MaxTokens
        {
            get { return _maxTokens; }
            set { _maxTokens = value; }
        }

        public int TopP
        {
            get { return _topP; }
            set { _topP = value; }
        }

        public int N
        {
            get { return _n; }
            set { _n = value; }
        }

        public bool UseStream
        {
            get { return _useStreaming;}
            set { _useStreaming = value;}
        }

        public Double Temperature
        {
            get { return _temperature; }
            set { _temperature = value; }
        }

        public List<string> Prompts
        {
            get { return _prompts; }
        }

        public List<string> Answers
        {
            get { return _answers; }
        }

        public List<string> Errors
        {
            get { return _errors; }
        }

        public List<string> Requests
        {
            get { return _requests; }
        }

        public List<string> Responses
        {
            get { return _responses; }
        }

        /// <summary>
        /// Loads the model list on first access. If the server reply is empty, _engines stays null,
        /// null is returned, and the next access tries again.
        /// </summary>
        public List<OpenAIEngine> Engines
        {
            get
            {
                if(_engines == null)
                {
                	FillListEngines();
                }
                return _engines;
            }
        }

        public List<OpenAIFile> Files
        {
            get
            {
                if(_files == null)
                {
                	FillListFiles();
                }
                return _files;
            }
        }

        /// <summary>
        /// True only when the last finish reason is exactly "stop". Any other reason, such as a
        /// reply cut off by the token limit, gives false.
        /// </summary>
        public bool LastPromptComplete
        {
            get { return _sLastFinisedReason == "stop"; }
        }

        public string LastFinishedReason
        {
            get { return _sLastFinisedReason; }
        }

        #endregion

        #region public functions
        /// <summary>
        /// Builds a multipart/form-data body by hand: the purpose field, then the file part, then
        /// the closing boundary. Returns the new file's id, or "" when the file does not exist or a
        /// WebException occurs.
        /// </summary>
        public string UploadFile(string fileName, string purpose="fine-tune")
        {
            string result = "";
            if (File.Exists(fileName))
            {
                OpenAIFile openAIFile = null;

                // The boundary is 27 dashes plus the current tick count in hex. The file bytes are
                // not checked for it, so it must not occur inside the file.
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                var request = GetRequest(GetRequestUrlFromType(OpenAIRequestType.Files), "POST", "multipart/form-data; boundary=" + boundary);

                try
                {
                    // Disposing the request stream completes the body before GetResponse is
                    // called.
                    using (var stream = request.GetRequestStream())
                    {
	                    WriteFormFieldToRequest(stream, "purpose", purpose, boundary);
	                    WriteFileToRequest(stream, fileName, boundary);
	                    // Write the closing boundary
	                    WriteToStream(stream, $"--{boundary}--\r\n");
                    }

                    using (var response = request.GetResponse())
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        string responseBody = streamReader.ReadToEnd();
                        openAIFile = JsonConvert.DeserializeObject<OpenAIFile>(responseBody);
                        result = openAIFile.id;
                        // The next read of Files fetches the list again, so it includes the new
                        // file.
                        _files = null; // clear cached Files
                    }
                }
                catch (WebException ex)
                {
                    // For an HTTP error status the server's reply body is stored. When no response
                    // exists, for example after a connection failure, only the exception message
                    // is stored.
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        using (var streamReader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            var error = streamReader.ReadToEnd();
                            _errors.Add(error);
                        }
                    }
                    else
                    {
                        _errors.Add(ex.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one file part: the boundary line, the headers, a blank line, the raw bytes copied
        /// in 1024-byte blocks, and a CRLF that ends the part before the next boundary. The content
        /// type is always application/octet-stream, whatever the file holds.
        /// </summary>
        private static void WriteFileToRequest(Stream stream, string filePath, string boundary)
        {
	        string fileName = Path.GetFileName(filePath);
	        WriteToStream(stream, $"--{boundary}\r\n");
	        WriteToStream(stream, $"Content-Disposition: form-data; name=\"file\"; filename=\"{fileName}\"\r\n");
	        WriteToStream(stream, $"Content-Type: application/octet-stream\r\n");
	        WriteToStream(stream, "\r\n");
            using (var fileStream = File.OpenRead(filePath))
	        {
		        byte[] buffer = new byte[1024];
		        int bytesRead;
		        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
		        {
			        stream.Write(buffer, 0, bytesRead);
		        }
	        }
	        WriteToStream(stream, "\r\n");
		}

        /// <summary>
        /// With purpose "fine-tune" and boundary B, this writes "--B", "Content-Disposition:
        /// form-data; name=\"purpose\"", an empty line and "fine-tune", each line ending in CRLF.
        /// </summary>
        private static void WriteFormFieldToRequest(Stream stream, string fieldName, string value, string boundary)
        {
	        WriteToStream(stream, $"--{boundary}\r\n");
	        WriteToStream(stream, $"Content-Disposition: form-data; name=\"{fieldName}\"\r\n");
	        WriteToStream(stream, "\r\n");
	        WriteToStream(stream, $"{value}\r\n");
        }

        /// <summary>
        /// Text is encoded as UTF-8, so non-ASCII file names or field values take several bytes per
        /// character.
        /// </summary>
        private static void WriteToStream(Stream stream, string data)
        {
	        byte[] bytes = Encoding.UTF8.GetBytes(data);
	        stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Sends DELETE to files/{id} with an empty body. It returns true whenever UploadData
		/// returns, and the reply text is not inspected. WebClient throws a WebException for an
		/// error status, so that error reaches the caller instead of a false result.
		/// </summary>
		public bool DeleteFile(string fileId)
        {
            bool result = false;
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/json");
                client.Headers.Add("Authorization", string.Format("Bearer {0}", _apiKey));
                if (!string.IsNullOrEmpty(_organization))
                    client.Headers.Add("Organization", _organization);

                byte[] response = client.UploadData(GetRequestUrlFromType(OpenAIRequestType.Files) + "/" + fileId, "DELETE", new byte[0]);

                string responseMessage = System.Text.Encoding.UTF8.GetString(response);
                result = true;
            }
            if (result == true)
                _files = null; // clear cached Files

            return result;
        }

		/// <summary>
		/// Estimates tokens from the length of the whole request body, including JSON syntax and
		/// the replayed history, not just the prompt. A 402-character body gives 402 / 4 = 100,
		/// because integer division truncates.
		/// </summary>
		public int TokenCount(string prompt)
		{
			string s = GetRequestBody(prompt, _engine);
			int result = s.Length / 4; // 1 token ~= 4 chars in English
			return result;
		}

		/// <summary>
		/// Only the history is cleared; Requests, Responses and Errors keep their entries.
		/// </summary>
		public void ClearPromptsAndAnswers()
        {
            _prompts.Clear();
            _answers.Clear();
        }

        /// <summary>
        /// Null or empty text is ignored. GetRequestBody pairs prompts and answers by position, so
        /// adding a prompt without an answer changes how the whole history is laid out.
        /// </summary>
        public void InsertPrompt(string prompt)
        {
            if (!String.IsNullOrEmpty(prompt))
            {
                _prompts.Add(prompt);
            };
        }

        public void InsertAnswer(string answer)
        {
            if (!String.IsNullOrEmpty(answer))
            {
                _answers.Add(answer);
            };
		}

		/// <summary>
		/// Synchronous completion: builds the body from the history plus the prompt, posts it, and
		/// deserializes the reply. It appends the first choice's text, or its message content, to
		/// the history. Returns null when the call fails.
		/// </summary>
		public OpenAIResponse GetCompletionResult(string prompt)
        {
            OpenAIResponse result = null;

            var requestUrl = GetRequestUrlFromType(OpenAIRequestType.Completion);
            var requestBody = GetRequestBody(prompt, _engine);

            // The body is recorded before sending, so it appears in Requests even if the call
            // fails.
            _requests.Add(requestBody);
            var request = GetRequest(requestUrl);
            string sResponse = GetResponse(request, requestBody);
            try
            {
                // Reset so that a reason from an earlier call does not survive a reply without
                // one.
                _sLastFinisedReason = "";
                if(sResponse != null)
                {
                    // GetResponse returns an exception message on failure. Text that is not a JSON
                    // reply makes this throw, and an empty reply yields null, so reading choices
                    // throws. Both cases end in the catch below.
                    result = JsonConvert.DeserializeObject<OpenAIResponse>(sResponse);

                    if (result.choices.Length > 0)
                    {
                        _prompts.Add(prompt);
                        // Legacy completion replies fill text; chat replies leave it empty and
                        // fill message.
                        if (String.IsNullOrEmpty(result.choices[0].text))
                        {
                            // chat models answer with a message
                            if (result.choices[0].message != null)
                            {
                                _answers.Add(result.choices[0].message.content);
                                _sLastFinisedReason = result.choices[0].finish_reason;
                            }
                        }
                        else
                        {
                            _answers.Add(result.choices[0].text);
                            _sLastFinisedReason = result.choices[0].finish_reason;
                        }
                    }
                }
                else
                {
                    _sLastFinisedReason = "stop";
                    _errors.Add(sResponse);
                }
            }
            catch (Exception ex)
            {
                // The error entry is the reply text, a newline, then the exception message; with
                // an empty reply it is just the message.
                if(String.IsNullOrEmpty(sResponse) == false)
                    sResponse += Environment.NewLine;
                
                sResponse += ex.Message;
                _sLastFinisedReason = "stop";
				_errors.Add(sResponse);
            }
            return result;
        }

        /// <summary>
        /// Returns at once and delivers results only through the two events and the history lists.
        /// The prompt and id are stored even when one of them is empty, but then no thread starts.
        /// </summary>
        public void StartCompletionResultStreamingTask(string prompt, string sId)
        {
            _streamingId = sId;
            _streamingPrompt = prompt;

            if (!string.IsNullOrEmpty(prompt) && !string.IsNullOrEmpty(sId))
            {
                // The thread is a background thread, so it does not keep the process alive, and a
                // stream still running at exit is cut off.
                try
                {
                    // Create a thread that runs on a background thread
                    Thread myThread = new Thread(StartCompletionResultStreamingTaskPrivate)
                    {
                        IsBackground = true // Mark the thread as a background thread
                    };

                    // Start the thread
                    myThread.Start();
                }
                catch (Exception ex)
                {
                    _sLastFinisedReason = "stop";
                    _errors.Add(ex.Message);
                }
            }
        }

        /// <summary>
        /// Parameterless ThreadStart target. It reads the prompt and id from the shared fields set
        /// just before the thread started.
        /// </summary>
        private void StartCompletionResultStreamingTaskPrivate()
        {
            StartCompletionResultStreaming(_streamingPrompt, _streamingId);
        }

        /// <summary>
        /// Synchronous streaming read. The body's stream flag comes from UseStream, not from this
        /// method, so UseStream decides whether the server sends the reply in chunks.
        /// </summary>
        public void StartCompletionResultStreaming(string prompt, string sId)
        {
            var requestUrl = GetRequestUrlFromType(OpenAIRequestType.Completion);
            var requestBody = GetRequestBody(prompt, _engine);
            string errorMessage = "";

            // Recorded before the request is sent, as in GetCompletionResult.
            _requests.Add(requestBody);

            var request = GetRequest(requestUrl);

            System.IO.Stream responseStream = null;
            try
            {
                responseStream = GetResponseStream(request, requestBody, ref errorMessage);
                if (responseStream != null)
                {
                    byte[] buffer = new byte[1024];
                    int bytesRead;
                    // The decoder keeps the bytes of a multi-byte UTF-8 character split between
                    // two reads until the rest of it arrives.
                    Decoder decoder = Encoding.UTF8.GetDecoder();
                    // Sized to the most characters 1024 bytes can decode to, so GetChars can never
                    // overrun the array.
                    char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                    // A new processor is created per call and accumulates everything read. Its
                    // CancelStream is checked after each Read, so once a handler sets it, the
                    // block just read is dropped and the loop ends.
                    OpenAIStreamProcessor osp = new OpenAIStreamProcessor(_engine);
                    
                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0 && osp.CancelStream == false)
                    {
                        // GetChars returns the number of complete characters decoded from this
                        // block. Any trailing partial bytes wait in the decoder for the next
                        // block.
                        string responseChunk = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
                        osp.AddChunk(responseChunk);

                        OpenAIStreamingEventArgs args = new OpenAIStreamingEventArgs();
                        args.ID = sId;
                        args.Processor = osp;
                        // Every chunk event carries the same processor, whose state keeps growing.
                        // The ID lets handlers tell apart streams started with different ids.
                        OnOpenAIChunk_Recieved(args);
                    }

                    // Runs when the stream ends or is cancelled. The processor's first answer is
                    // recorded both as an answer and as a response.
                    _prompts.Add(prompt);
                    _answers.Add(osp.Answers[0]);
                    _responses.Add(osp.Answers[0]);

                    // _sLastFinisedReason is not reset when streaming starts, so if the processor
                    // reports no reason, the value from an earlier call stays.
                    if (osp.FinishedReasons.Count > 0)
                        _sLastFinisedReason = osp.FinishedReasons[0];

                    OpenAIStreamingEventArgs args1 = new OpenAIStreamingEventArgs();
                    args1.ID = sId;
                    args1.Processor = osp;
                    OnOpenAIStreamingFinished(args1);
                }
                else
                {
                    _sLastFinisedReason = "stop";
                    _errors.Add(errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Builds the error entry the same way as GetCompletionResult: the earlier message,
                // a newline, then the exception message.
                if (String.IsNullOrEmpty(errorMessage) == false)
                    errorMessage += Environment.NewLine;

                errorMessage += ex.Message;
                _sLastFinisedReason = "stop";
                _errors.Add(errorMessage);
            }
            finally
            {
                // Closing the stream closes its response and frees the connection, also when the
                // reading was cancelled or failed before the end.
                if (responseStream != null)
                    responseStream.Close();
            }
        }

        #endregion

        #region private functions
		/// <summary>
		/// Maps a request type to its URL. The Completion URL also depends on the current engine,
		/// and any other type gives "".
		/// </summary>
		private string GetRequestUrlFromType(OpenAIRequestType type)
        {
            string result = String.Empty;
            switch (type)
            {
                case OpenAIRequestType.Completion:
                    // "gpt-4o" or "o3-mini" go to ".../v1/chat/completions".
                    // "gpt-3.5-turbo-instruct", and any name with neither trait, go to
                    // ".../v1/engines/{name}/completions".
                    if ((_engine.Contains("gpt") || _engine.StartsWith("o")) && _engine != OpenAISupportedEngines.GPT35TurboInstruct)
                        result = _baseUrl + "v" + _version.ToString() + "/chat/completions";
                    else
                        result = _baseUrl + "v" + _version.ToString() + "/engines/" + _engine + "/completions";
                    break;
                case OpenAIRequestType.Engine:
                    result = _baseUrl + "v" + _version.ToString() + "/models";
                    break;
                case OpenAIRequestType.Files:
                    result = _baseUrl + "v" + _version.ToString() + "/files"; 
                    break;
            }
            return result;
		}

		/// <summary>
		/// GET /files. When the reply is empty, _files is left unchanged and stays null if it was
		/// never loaded.
		/// </summary>
		private void FillListFiles()
        {
            string requestUrl = GetRequestUrlFromType(OpenAIRequestType.Files);
			var request = GetRequest(requestUrl, "GET");

            string response = GetResponse(request);
			if (String.IsNullOrEmpty(response) == false)
			{
                OpenAIFileList l = JsonConvert.DeserializeObject<OpenAIFileList>(response);
                _files = l.data.ToList();
			}
		}

        private void FillListEngines()
        {
            string requestUrl = GetRequestUrlFromType(OpenAIRequestType.Engine);
            var request = GetRequest(requestUrl, "GET");

            string response = GetResponse(request);
            if (String.IsNullOrEmpty(response) == false)
            {
                OpenAIEngineList l = JsonConvert.DeserializeObject<OpenAIEngineList>(response);
                _engines = l.data.ToList();
            }
        }

		/// <summary>
		/// Fills the legacy template by plain text replacement. The history is not included, only
		/// the new prompt.
		/// </summary>
		private string GetRequestBodyTextCompletition(string prompt)
		{
			// The prompt is written as a JSON string, with quotes, backslashes, line breaks and
			// other control characters escaped.
			string result = _requestBodyTextCompletition.Replace("{prompt}", JsonConvert.ToString(PurifyPrompt(prompt)));

			result = result.Replace("{maxTokens}", _maxTokens.ToString());
			// ToString uses the current culture, so a culture with a decimal comma gives "0,5".
			// Replacing the comma turns it into the JSON number 0.5.
			result = result.Replace("{temperature}", _temperature.ToString().Replace(",", "."));
            // Writes JSON literals in lower case, since bool.ToString would give "True".
            result = result.Replace("{stream}", _useStreaming ? "true": "false");
			return result;
		}

		/// <summary>
		/// Replaces each LF, VT, U+000E and CR with Environment.NewLine, then passes the result to
		/// StringUtilities.RemoveEmptyLines. On Windows a CRLF pair becomes two newlines, "a\r\nb"
		/// turns into "a\r\n\r\nb", and an empty line sits between the two parts.
		/// </summary>
		private string PurifyPrompt(string prompt)
		{
            string sValidated = Regex.Replace(prompt, @"[\u000A\u000B\u000E\u000D]", Environment.NewLine);
			string result = StringUtilities.RemoveEmptyLines(sValidated, false);
			return result;
		}

        /// <summary>
        /// The engines listed below get a chat body: the history as messages, then the new prompt
        /// last. Any other name gets the legacy template. The result is also what TokenCount
        /// measures.
        /// </summary>
        public string GetRequestBody(string prompt, string engine)
        {
            string result = "";

            switch(engine)
            {
                case OpenAISupportedEngines.GPT4:
                case OpenAISupportedEngines.GPT432k:
                case OpenAISupportedEngines.GPT35Turbo:
                case OpenAISupportedEngines.GPT35Turbo16k:
                case OpenAISupportedEngines.GPT4Turbo:
                case OpenAISupportedEngines.GPT4o:
                case OpenAISupportedEngines.GPT4omini:
                case OpenAISupportedEngines.GPTo1mini:
                case OpenAISupportedEngines.GPTo3mini:
                case OpenAISupportedEngines.GPTo1preview:
                    OpenAIBaseRequest sc;
                    // o1-preview, o1-mini and o3-mini get the base request, which sends no
                    // max_tokens, temperature or n. The other listed engines get all three from
                    // the client's settings.
                    if (!engine.StartsWith("o"))
                    {
                        OpenAIRequest fullRequest = new OpenAIRequest();
                        fullRequest.stream = _useStreaming;
                        fullRequest.max_tokens = _maxTokens;
                        fullRequest.temperature = _temperature;
                        fullRequest.n = _n;
                        sc = fullRequest;
                    }
                    else
                    {
                        sc = new OpenAIBaseRequest();
                        sc.stream = _useStreaming;
                    }
                    sc.model = engine;

                    // One slot per stored prompt and answer, plus one extra at the end for the new
                    // prompt.
                    int count = _prompts.Count + _answers.Count;
                    int index = 0;

                    OpenAIRequestMessage[] messages = new OpenAIRequestMessage[count + 1];
                    for (int i = 0; i < count; i++)
                    {
                        // With equal counts the history alternates. For prompts [p0,p1] and
                        // answers [a0,a1] this gives p0, a0, p1, a1; the continue skips index++ so
                        // a prompt and its answer share one index. Answers get role "system", or
                        // "user" for "o" engines.
                        if (_prompts.Count == _answers.Count)
                        {
                            if (i % 2 == 0)
                            {
                                messages[i] = new OpenAIRequestMessage { role = "user", content = _prompts[index] };
                                continue;
                            }
                            else
                            {
                                messages[i] = new OpenAIRequestMessage { role = engine.StartsWith("o") ? "user" : "system", content = _answers[index] };
                            }
                            index++;
                        }
                        else
                        {
                            // With unequal counts all prompts come first, then all answers. For
                            // prompts [p0,p1,p2] and answers [a0,a1] this gives p0, p1, p2, a0,
                            // a1.
                            if (i < _prompts.Count)
                            {
                                messages[i] = new OpenAIRequestMessage { role = "user", content = _prompts[index] };
                                index++;
                            }
                            else
                            {
                                // index restarts at the first answer once all prompts are written.
                                if (i == _prompts.Count)
                                    index = 0;
                                messages[i] = new OpenAIRequestMessage { role = engine.StartsWith("o") ? "user" : "system", content = _answers[index] };
                                index++;
                            }
                        }
                    }

                    // Only the new prompt goes through PurifyPrompt; history entries are sent as
                    // stored.
                    messages[count] = new OpenAIRequestMessage { role = "user", content = PurifyPrompt(prompt) };
                    sc.messages = messages;

                    result = JsonConvert.SerializeObject(sc);
                    break;
                default:
                    result = GetRequestBodyTextCompletition(prompt);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Adds Bearer authentication and, only when it is non-empty, the Organization header. The
        /// defaults give a JSON POST.
        /// </summary>
        private HttpWebRequest GetRequest(string url, string method = "POST", string contentType = "application/json")
        {
            HttpWebRequest result = (HttpWebRequest)WebRequest.Create(url);

            result.Headers.Add("Authorization", string.Format("Bearer {0}", _apiKey));
            if (!string.IsNullOrEmpty(_organization))
                result.Headers.Add("Organization", _organization);
            result.ContentType = contentType;
            result.Method = method;
            return result;
        }

        /// <summary>
        /// The body is written only when non-empty, so GET requests send none. Any failure returns
        /// the exception message in place of the reply, so callers get text either way, and every
        /// result is appended to _responses.
        /// </summary>
        private string GetResponse(HttpWebRequest request, string requestBody = "")
        {
            string response = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(requestBody))
                {
                    using (var streamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(requestBody);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }

                using (var httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        response = streamReader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                response = ex.Message;
            }

            _responses.Add(response);

            return response;
        }

        /// <summary>
        /// Returns the open response stream, which the caller must close, or null with errorMessage
        /// set when sending or connecting fails.
        /// </summary>
        private System.IO.Stream GetResponseStream(HttpWebRequest request, string requestBody, ref string errorMessage)
        {
            System.IO.Stream responseStream = null;

            try
            {
                if (!string.IsNullOrEmpty(requestBody))
                {
                    using (var streamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(requestBody);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }

                HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();
                responseStream = httpWebResponse.GetResponseStream();
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                responseStream = null;
            }

            return responseStream;
        }

        #endregion

        #region eventhandling

        /// <summary>
        /// The null-conditional call makes raising safe with no subscribers. Handlers run
        /// synchronously on the reading thread and hold up the next Read.
        /// </summary>
        protected virtual void OnOpenAIChunk_Recieved(OpenAIStreamingEventArgs e)
        {
            OpenAIChunk_Recieved?.Invoke(this, e);
        }

        protected virtual void OnOpenAIStreamingFinished(OpenAIStreamingEventArgs e)
        {
            OpenAIStreaming_Finished?.Invoke(this, e);
        }

        #endregion
    }

    /// <summary>
    /// Shape of a non-streamed reply. object1 maps the JSON key "object", a C# keyword. ToString
    /// gives the first choice's text or message content, or a fixed message with the id when there
    /// are no choices.
    /// </summary>
    public class OpenAIResponse
    {
        public string id { get; set; }
        [JsonProperty("object")]
        public string object1 { get; set; }
        public string created { get; set; }
        public string model { get; set; }
        public OpenAIChoice[] choices { get; set; }

        public override string ToString()
        {
            string result = "";
            if(choices != null && choices.Length > 0)
            {
                if(String.IsNullOrEmpty(choices[0].text))
                {
                    // chat models answer with a message
                    if (choices[0].message != null)
                        result = choices[0].message.content;
                }
                else
                {
                    result = choices[0].text;
				}
			}
            else
            {
                result = string.Format("OpenAIResponse {0} hat keinen gültigen Wert", this.id);
            }
			return result;
		}
	}

    /// <summary>
    /// Shape of one streamed chat chunk; the new text arrives in choices[0].delta.content.
    /// </summary>
    public class OpenAIResponseChunk
    {
        public string id { get; set; }
        [JsonProperty("object")]
        public string object1 { get; set; }
        public string created { get; set; }
        public string model { get; set; }
        public OpenAIChunkChoice[] choices { get; set; }

        public override string ToString()
        {
            string result = "";
            if (choices != null && choices.Length > 0)
            {
                if (choices[0].delta != null)
                {
                    result = choices[0].delta.content;
                }
            }
            else
            {
                result = string.Format("OpenAIResponseChunk {0} hat keinen gültigen Wert", this.id);
            }
            return result;
        }
    }

    /// <summary>
    /// Shape of one streamed legacy completion chunk, whose new text is in choices[0].text.
    /// </summary>
    public class OpenAIResponseCompletionChunk
    {
        public string id { get; set; }
        [JsonProperty("object")]
        public string object1 { get; set; }
        public string created { get; set; }
        public string model { get; set; }
        public OpenAIChunkCompletionChoice[] choices { get; set; }

        public override string ToString()
        {
            string result = "";
            if (choices != null && choices.Length > 0)
            {
                if (choices[0].text != null)
                {
                    result = choices[0].text;
                }
            }
            else
            {
                result = string.Format("OpenAIResponseChunk {0} hat keinen gültigen Wert", this.id);
            }
            return result;
        }
    }

    /// <summary>
    /// Legacy replies fill text and chat replies fill message; GetCompletionResult checks text
    /// first.
    /// </summary>
    public class OpenAIChoice
    {
        public string text { get; set; }
        public int index { get; set; }
        public string logprobs { get; set; }
        public string finish_reason { get; set; }
        public OpenAIRequestMessage message { get; set; }
    }

    public class OpenAIChunkChoice
    {
        public int index { get; set; }
        public string logprobs { get; set; }
        public string finish_reason { get; set; }
        public OpenAIRequestChunkMessage delta { get; set; }
    }

    public class OpenAIChunkCompletionChoice
    {
        public int index { get; set; }
        public string logprobs { get; set; }
        public string finish_reason { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Wrapper for the /models reply; FillListEngines copies data into a list.
    /// </summary>
    class OpenAIEngineList
    {
        [JsonProperty("object")]
        public string object1 { get; set; }
        public OpenAIEngine[] data { get; set; }
    }

    public class OpenAIEngine
    {
        public string id { get; set; }
        [JsonProperty("object")]
        public string object1 { get; set; }
        public string created { get; set; }
        public string owned_by { get; set; }
        public string root { get; set; }
        public string parent { get; set; }

        public override string ToString()
        {
            return "ID: " + id;
        }
    }
    /// <summary>
    /// The names here decide which engines GetRequestBody sends in chat format.
    /// </summary>
    public static class OpenAISupportedEngines
    {
        public const string GPT35Turbo = "gpt-3.5-turbo";
		public const string GPT35Turbo16k = "gpt-3.5-turbo-16k";
        public const string GPT35TurboInstruct = "gpt-3.5-turbo-instruct";
        public const string GPT4 = "gpt-4";
		public const string GPT432k = "gpt-4-32k";
		public const string GPT4Turbo = "gpt-4-turbo";
        public const string GPT4o = "gpt-4o";
        public const string GPT4omini = "gpt-4o-mini";
        public const string GPTo1preview = "o1-preview";
        public const string GPTo1mini = "o1-mini";
        public const string GPTo3mini = "o3-mini";

		/// <summary>
		/// Returns a fixed limit per name, for example 128000 for "gpt-4o", and 0 for any name not
		/// listed.
		/// </summary>
		public static int MaxTokens(string engine)
        {
            int result = 0;
            switch(engine)
            {
                case OpenAISupportedEngines.GPT4:
                    result = 8192;
                    break;
                case OpenAISupportedEngines.GPT432k:
                    result = 32768;
                    break;
				case OpenAISupportedEngines.GPT35Turbo:
				case OpenAISupportedEngines.GPT35TurboInstruct:
					result = 4096;
                    break;
                case OpenAISupportedEngines.GPT35Turbo16k:
                    result = 16384;
                    break;
                case OpenAISupportedEngines.GPT4Turbo:
                case OpenAISupportedEngines.GPT4o:
                case OpenAISupportedEngines.GPT4omini:
                case OpenAISupportedEngines.GPTo1mini:
                case OpenAISupportedEngines.GPTo3mini:
                case OpenAISupportedEngines.GPTo1preview:
                    result = 128000;
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Wrapper for the /files reply; FillListFiles copies data into a list.
    /// </summary>
    class OpenAIFileList
    {
        [JsonProperty("object")]
        public string object1 { get; set; }
        public OpenAIFile[] data { get; set; }
    }
    public class OpenAIFile
    {
        public string id { get; set; }
        [JsonProperty("object")]
        public string object1 { get; set; }
        public string created_at { get; set; } // timestamp
        public string bytes { get; set; }
        public string filename { get; set; }
        public string purpose { get; set; }

        public override string ToString()
        {
            return "ID: " + id + ", Filename: " + filename;
        }
    }

    public class OpenAIRequestMessage
    {
        public string role { get; set; }
        public string content { get; set; }
    }

    public class OpenAIRequestChunkMessage
    {
        public string content { get; set; }
    }

    /// <summary>
    /// The smallest chat body, used as is for names starting with "o".
    /// </summary>
    class OpenAIBaseRequest
    {
        public string model { get; set; }
        public bool stream { get; set; }
        public OpenAIRequestMessage[] messages { get; set; }
    }
    /// <summary>
    /// Adds the sampling fields. It redeclares stream with new, and GetRequestBody sets this
    /// version.
    /// </summary>
    class OpenAIRequest : OpenAIBaseRequest
    {
        public int max_tokens { get; set; }
        public int n { get; set; }
        public double temperature { get; set; }
        public new bool stream { get; set; }
    }

    /// <summary>
    /// ID is the id given to StartCompletionResultStreaming. Processor is the same accumulating
    /// instance in every event of one stream.
    /// </summary>
    public class OpenAIStreamingEventArgs : EventArgs
    {
        public string ID { get; set; }
        public OpenAIStreamProcessor Processor { get; set; }
    }
}
