/*
 * Exposes changes to observed data as a script event, emitting one change at a time. OnInit finds
 * or adds an ObservedDataQueue component on the global scene view's game object. Each Update that
 * is not busy does one of two things. When the local buffer holds a change, it takes that change,
 * writes its name, type and value to the output ports and fires the event. When the buffer is
 * empty, it pulls the batch of changes queued for the linked script into the buffer. A batch of N
 * changes therefore takes one Update to fetch and at least N more to emit.
 */
using CalmScript;
using System;
using System.Collections.Generic;
namespace MVVM.ScriptNodes
{
  [ScriptNode("Events/MVVM/Data/Observed Data Changed", "Event used for notification about observed data changes.")]
  internal sealed class ObserveDataChangedNode : ScriptEvent
  {
    /**
     * The data name of the changed data.
     **/
    [ScriptPort("dataName", "The name of changed data.")]
    private OutputPort<string> dataNamePort = new OutputPort<string>();
    [ScriptPort("dataType", "The type of changed data.")]
    private OutputPort<Type> dataTypePort = new OutputPort<Type>();
    [ScriptPort("dataValue", "The value of changed data.")]
    private DynamicOutputPort dataValuePort = new DynamicOutputPort();
    private ObservedDataQueue observedDataQueue = null;
    /// <summary>
    /// The local buffer lets a fetched batch be released one change per Update, so each firing gets
    /// its own port values.
    /// </summary>
    private Queue<ObservedDataQueue.ChangedData> changedDataQueue = new Queue<ObservedDataQueue.ChangedData>();

    protected override void OnInit(bool stage)
    {
      // init the observed data queue.
      View.View globalScene = View.GlobalSceneView.GetOrCreateGlobalSceneView();
      // Reusing an existing component means every node reaching this code works with the single
      // queue on the global scene view instead of adding another.
      observedDataQueue = globalScene.gameObject.GetComponent<ObservedDataQueue>();
      if (observedDataQueue == null)
      {
        observedDataQueue = globalScene.gameObject.AddComponent<ObservedDataQueue>();
      }

      base.OnInit(stage);
    }

    public override void Update(float dt)
    {
      // While the previous firing is still busy, nothing is dequeued or fetched, so the output
      // ports keep the values that firing is using.
      if (IsBusy) return;

      if (changedDataQueue.Count > 0)
      {
        ObservedDataQueue.ChangedData changedData = changedDataQueue.Dequeue();
        // The ports are filled before OnEventOccured so that nodes driven by the event read this
        // change's values.
        dataNamePort.Value = changedData.Name;
        dataValuePort.Value = changedData.Value;
        dataTypePort.Value = changedData.Type;

        OnEventOccured();
      }
      else if (observedDataQueue != null)
      {
        ObservedDataQueue.ChangedDataCollection newChanges = null;
        // Fetching happens only when the buffer is empty; the null check covers the case where no
        // collection comes back for LinkedScript.
        observedDataQueue.TryGetChangedData(LinkedScript, out newChanges);
        if(newChanges != null)
        {
          ObservedDataQueue.ChangedData[] allChanges = newChanges.GetChangedData();
          int length = allChanges.Length;
          for(int changeIndex = 0; changeIndex < length; ++changeIndex)
          {
            changedDataQueue.Enqueue(allChanges[changeIndex]);
          }
        }
      }

      base.Update(dt);
    }
  }
}
