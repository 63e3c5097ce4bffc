/*
 * String-keyed store of boxed values shared by a tree's conditions and event handlers; Set inserts
 * or overwrites a value.
 */
using System.Collections.Generic;

namespace CurlysWeather.BehaviourTree
{
    public class Blackboard
    {
        private Clock clock;

        private Dictionary<string, object> data = new Dictionary<string, object>();

        public Clock Clock
        {
            get { return this.clock; }
        }

        public Blackboard(Clock clock)
        {
            this.clock = clock;
        }

        public void Set(string key, object value)
        {
            if (data.ContainsKey(key))
            {
                data[key] = value;
            }
            else
            {
                data.Add(key, value);
            }
        }

        public object Get(string key)
        {
            object outValue = null;

            // An unknown key is logged and yields null, and callers that cast the result, such as
            // (bool)blackboard.Get(...), throw on it.
            if (false == data.TryGetValue(key, out outValue))
            {
                LogManager.LogErrorFormat("Key {0} is not in this blackboard.", key);
            }
            
            return outValue;
        }
    }
}
