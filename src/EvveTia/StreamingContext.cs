/*
 * Carries the setting, the current Word selection and its initial text for streaming.
 */
using NetOffice.WordApi;

namespace EvveTia
{
    public class StreamingContext
    {
        public Setting Setting { get; set; }
        public NetOffice.WordApi.Selection CurrentSelection { get; set; }
        public string InitialSelectionText { get; set; }
    }
}
