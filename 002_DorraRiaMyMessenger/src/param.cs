using System;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// What the service browsers hand back to the main form in their Tag: the chosen action
    /// ("search" or "register"), the service's instructions and the service's JID.
    /// </summary>
    public class param
    {
        public string Action;
        public string Instructions;
        public string ServiceName;

        public param(string action, string instructions, string serviceName)
        {
            this.Action = action;
            this.Instructions = instructions;
            this.ServiceName = serviceName;
        }
    }
}
