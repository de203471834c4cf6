using System;

namespace BelmeTo
{
	/// <summary>
	/// Kind of request to the AI text service; decides the endpoint of the URL.
	/// </summary>
	public enum OpenAIRequestType
	{
		Completion,
		Engine,
		Files
	}
}
