// Stand-in for the PlayFab SDK: the title setting and the error type the client calls answer with.
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            StringBuilder report = new StringBuilder(ErrorMessage);
            if (ErrorDetails != null)
            {
                foreach (KeyValuePair<string, List<string>> detail in ErrorDetails)
                {
                    report.Append('\n').Append(detail.Key).Append(": ").Append(string.Join(", ", detail.Value));
                }
            }
            return report.ToString();
        }
    }
}
