// Stand-in for the Mixpanel analytics SDK (namespace mixpanel): keeps the registered super
// properties and logs each tracked event with them. Sends nothing anywhere.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace mixpanel
{
    public static class Mixpanel
    {
        static readonly SortedDictionary<string, string> superProperties = new SortedDictionary<string, string>();

        /// <summary>Sent with every later event until registered again.</summary>
        public static void Register(string key, string value) => superProperties[key] = value;

        public static void Track(string eventName) => Debug.Log("Mixpanel: " + eventName + " " + JsonConvert.SerializeObject(superProperties));
    }
}
