/*
 * Buffers data changes per script, keeping only the latest value for each name until the script
 * collects them. AddChangedData finds or creates the script's collection and records the value
 * under its name. TryGetChangedData returns that collection and removes it from the dictionary, so
 * each batch is handed out once. The empty AddComponentMenu path keeps the component out of
 * Unity's Add Component menu.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using CalmScript;
using MVVM.ViewModel;

namespace MVVM.ScriptNodes
{
    [AddComponentMenu("")]
	internal sealed class ObservedDataQueue : MonoBehaviour
	{
        /// <summary>
        /// One named entry. Its type is fixed when it is created, and its value is overwritten by
        /// each later change.
        /// </summary>
        internal class ChangedData
        {
            private string        name;
            private Type          type;
            private object        value;

            public ChangedData(string name, Type type)
            {
                this.name  = name;
                this.type  = type;
                this.value = null;
            }

            public string Name
            {
                get { return name; }
            }

            public Type Type
            {
                get { return type; }
            }

            public object Value
            {
                get { return value; }
            }

            public void Update(object value)
            {
                this.value = value;
            }
        }

        internal class ChangedDataCollection
        {
            /// <summary>
            /// Keyed by name, so repeated changes to one name collapse into one entry. For example,
            /// setting "Score" to 1 and then to 5 leaves a single entry holding 5.
            /// </summary>
            private Dictionary<string, ChangedData> changedData = new Dictionary<string, ChangedData>();

            public void ChangeData(string name, Type type, object value)
            {
                ChangedData changedData;

                if (!this.changedData.TryGetValue(name, out changedData))
                {
                    // Only the first change supplies the type; later calls with another type
                    // replace just the value.
                    changedData = new ChangedData(name, type);

                    this.changedData[name] = changedData;
                }

                changedData.Update(value);
            }

            public ChangedData[] GetChangedData()
            {
                // The array is a fresh snapshot in dictionary order, but it holds the same
                // ChangedData objects, so a later Update on one is visible through it.
                ChangedData[] data = new ChangedData[this.changedData.Values.Count];

                this.changedData.Values.CopyTo(data, 0);

                return data;
            }
        }

        private Dictionary<Script, ChangedDataCollection> changedData = new Dictionary<Script, ChangedDataCollection>();

        public void AddChangedData(Script script, string name, Type type, object value)
        {
            ChangedDataCollection changedData;

            if (!this.changedData.TryGetValue(script, out changedData))
            {
                changedData = new ChangedDataCollection();

                this.changedData[script] = changedData;
            }

            changedData.ChangeData(name, type, value);
        }

        public bool TryGetChangedData(Script script, out ChangedDataCollection result)
        {
            bool gotResult = false;

            if (changedData.TryGetValue(script, out result))
            {
                // After removal, the next AddChangedData for this script builds a new collection
                // instead of adding to the one just returned.
                changedData.Remove(script);

                gotResult = true;
            }

            return gotResult;
        }
    }
}
