using System;
using System.Collections.Generic;

namespace BelmeTo
{
	/// <summary>
	/// Texts the add-in sends to the AI text service.
	/// </summary>
	public static class OpenAIHelpers
	{
		#region fields
		private static readonly Dictionary<string, string> _prompts = new Dictionary<string, string>()
		{
			// The code prompts are followed by " " and the VBA code, so each ends with a colon.
			{ "VBACodeCompletion", "Vervollständige den folgenden VBA-Code und gib den vollständigen Code in einem VBA-Codeblock zurück:" },
			{ "VBACodeOptimization", "Optimiere den folgenden VBA-Code (Lesbarkeit, Geschwindigkeit, Fehlerbehandlung), ohne seine Funktion zu ändern, und gib den vollständigen Code in einem VBA-Codeblock zurück:" },
			{ "VBACodeAddComments", "Füge dem folgenden VBA-Code aussagekräftige Kommentare hinzu, ohne den Code selbst zu ändern, und gib den vollständigen Code in einem VBA-Codeblock zurück:" },
			// Sent ahead of the request as context, so it asks only to take the code into account.
			{ "VBACodeCompletionContext", "Berücksichtige bei den folgenden Aufgaben diesen VBA-Code als Kontext:" },
			// The text actions get the selected text appended directly, so they end with ": ".
			{ "Reformulate", "Formuliere den folgenden Text um, ohne seinen Inhalt zu ändern, und gib nur den neuen Text zurück: " }
		};
		#endregion

		#region properties
		/// <summary>
		/// Prompts by key. The default language is German; a language file translates them under
		/// "OpenAI_Prompt_...".
		/// </summary>
		public static Dictionary<string, string> Prompts
		{
			get { return _prompts; }
		}
		#endregion
	}
}
