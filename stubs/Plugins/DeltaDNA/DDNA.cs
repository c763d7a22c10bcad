// Stand-in for the DeltaDNA SDK: the DDNA singleton records the events it is given, while started, and sends nothing.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class RecordedEvent
    {
        public readonly string Name;
        public readonly Dictionary<string, object> Params;

        public RecordedEvent(string name, Dictionary<string, object> eventParams)
        {
            Name = name;
            Params = eventParams;
        }
    }

    public class DDNA
    {
        static readonly DDNA s_Instance = new DDNA();

        public static DDNA Instance
        {
            get { return s_Instance; }
        }

        /// <summary>Events recorded while the SDK was started, in order.</summary>
        public readonly List<RecordedEvent> RecordedEvents = new List<RecordedEvent>();

        public bool HasStarted { get; private set; }

        public void StartSDK()
        {
            HasStarted = true;
        }

        public void StopSDK()
        {
            HasStarted = false;
        }

        /// <summary>Records the event; dropped when the SDK is not started, as the SDK does.</summary>
        public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
        {
            if (HasStarted)
            {
                RecordedEvents.Add(new RecordedEvent(eventName, eventParams != null ? new Dictionary<string, object>(eventParams) : new Dictionary<string, object>()));
            }
        }
    }
}
