using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// One analytics event, as it is posted to the collector.
    /// </summary>
    public class Event
    {
        public string type;
        public string applicationId;
        public string applicationVersion;
        public string userId;
        public string idfa;
        public string attributionId;
        public int? amount;
        public Dictionary<string, string> parameters;
    }
}
