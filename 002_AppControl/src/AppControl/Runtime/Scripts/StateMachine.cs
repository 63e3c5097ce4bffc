using System;
using System.Collections.Generic;
using UnityEngine;

/** 
 * @class StateMachine
 * @brief Class to keep track of states. Class assumes that states are
 * not ordered.
 *
 * Only one permanent state can be active at a time in a state machine.
 * When state is changed to a nested state, all states on the stack
 * are unloaded until the state stack is empty or the requested state is
 * found on top of the stack. When the state is in the stack, the corresponding
 * functions are called corresponding scripts for updating the state.
 *
 * AppSystem instance has a reference to system state.
 *
 */

namespace AppSystem
{
   public interface IAppState
   {
      bool CancelStateChange { get; set; } // try to cancel a state change

      bool OnStateLoading();  // called in the loading state

      void OnStateEnter();    // called when state is entered

      void OnStateUpdate();   // called every frame

      bool OnStateUnloading();// called when state is unloaded

      void OnStateCancel();   // called when state change is cancelled

      void OnStateExit();     // called when state is exited
   }

   public class StateMachine
   {
      private class StateChangeRequest
      {
         private int changeStateInto;
         private int previousState;
         private bool nestedState;

         public int ChangeTo { get { return changeStateInto; } }

         public bool Nested { get { return nestedState; } }

         public int PreviousState { get { return previousState; }
            set { previousState = value; } }

         public StateChangeRequest(int newState, bool nested)
         {
            changeStateInto = newState;
            nestedState = nested;
         }
      }

     //! @note List of user states 
      UserStates userStates = new UserStates();
      public UserStates UserStates
      {
         get { return userStates; }
      }

      int currentActiveState;
      StateChangeRequest stateChange = null;
      bool cancelStateChange = false;

      public bool StateChangeInProgress
      {
         get
         {
            return (stateChange != null);
         }
      }

      private class RegisteredSystemStates : IAppState
      {
         // keep track of all single states that are part of the same system state.
         // This allows us to bundle the responsibility of multiple states into 
         // one argument used in calls to i.e. AddState(int stateIdentifier, IAppState instance).
         private List<IAppState> stateInstances = new List<IAppState>();

         private bool cancelStateChange = false;
         public bool CancelStateChange
         {
            get
            {
               UpdateCancelStateChange();
               return cancelStateChange;
            }
            set
            {
               SetCancelStateChange( value );
            }
         }

         public void AddStateInstance(IAppState stateInstance)
         {
            if (!stateInstances.Contains(stateInstance))
            {
               stateInstances.Add(stateInstance);
            }
         }

         public void RemoveStateInstance(IAppState stateInstance)
         {
            stateInstances.Remove(stateInstance);
         }

         public bool OnStateLoading()
         {
            bool result = true;
            cancelStateChange = false;
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               cancelStateChange |= stateInstances[i].CancelStateChange;
               if ( !stateInstances[i].OnStateLoading() ) 
               {
                  result = false;
               }

            }
            return result;
         }

         public void OnStateEnter()
         {
            for (int i = 0; i < stateInstances.Count; ++i)
            {
               stateInstances[i].OnStateEnter();
            }
            cancelStateChange = false;
         }

         public void OnStateUpdate()
         {
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               stateInstances[i].OnStateUpdate();
            }
         }
         
         public bool OnStateUnloading()
         {
            bool result = true;
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               if ( !stateInstances[i].OnStateUnloading() ) 
               {
                  result = false;
               }
            }
            return result;
         }

         public void OnStateCancel()
         {
            for (int i = 0; i < stateInstances.Count; ++i)
            {
               stateInstances[i].OnStateCancel();
            }
         }

         public void OnStateExit()
         {
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               stateInstances[i].OnStateExit();
            }
            cancelStateChange = false;
         }

         public void ResetCancelStateChange()
         {
            cancelStateChange = false;
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               stateInstances[i].CancelStateChange = false;
            }
         }

         void UpdateCancelStateChange()
         {
            cancelStateChange = false;
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               cancelStateChange |= stateInstances[i].CancelStateChange;
            }
         }

         private void SetCancelStateChange( bool cancel )
         {
            for ( int i = 0; i < stateInstances.Count; ++i ) 
            {
               stateInstances[i].CancelStateChange = cancel;
            }
         }
      }

      // Generate the looking-up table of states
      private Dictionary<int, RegisteredSystemStates> registeredStates =
         new Dictionary<int, RegisteredSystemStates>();

      public StateMachine()
      {
         currentActiveState = userStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationStarted);
      }

      // Call this every frame from appsystem .Update
      public void Update()
      {
         if (stateChange != null)
         {
            if (!cancelStateChange)
            {
               PerformStateChange();
            }
            else
            {
               CancelStateChange();
            }
         }

         UpdateStateStack();
      }

      public void RequestCancelStateChange( )
      {
         if( ! StateChangeInProgress )
         {
            Debug.LogError("No state change in progress.");
            return;
         }
         RegisteredSystemStates targetState = null;
         if (registeredStates.TryGetValue(stateChange.ChangeTo, out targetState))
         {
            targetState.CancelStateChange = true;
            return;
         }
         Debug.LogError("Couldn't find target state.");
      }

      void CancelStateChange()
      {
         RegisteredSystemStates target = null;
         if ( registeredStates.TryGetValue( stateChange.ChangeTo, out target ) )
         {
           target.ResetCancelStateChange();
           if ( ! target.OnStateUnloading() ) 
           {
              return; 
           }
         }

         // If we're done, move onwards.
         if ( LoadAndEnterState( stateChange.PreviousState ) )
         {
            // Add state to stack.
            if ( ! StateIsActive( stateChange.PreviousState ) )
            {
               stateStack.Push( stateChange.PreviousState );
            }

            currentActiveState = stateChange.PreviousState;

            string changedFrom = userStates.GetStateName(stateChange.PreviousState);
            string changedTo = userStates.GetStateName(stateChange.ChangeTo);
            Debug.LogFormat("SystemStates: state change: {0} -> {1} aborted.", changedFrom, changedTo);
            cancelStateChange = false;
            stateChange = null;
         }
      }

      void PerformStateChange()
      {
         // Any state can be nested and will be pushed onto the stack of current states. If the state "isn't added", the nested
         // flag indicates that the current state stack should be unloaded before determining if the requested state is 
         // active or to be loaded and entered.
         if ( ! stateChange.Nested && !UnloadStateStack( stateChange.ChangeTo ) )            
         {
            // Wait until the state stack has been unloaded.
            return;  
         }

         bool stateIsActive = StateIsActive( stateChange.ChangeTo );
         if ( ! stateIsActive ) 
         {
            // Load and enter the target state.
            RegisteredSystemStates target = null; 
            if ( registeredStates.TryGetValue( stateChange.ChangeTo, out target ) )
            {
               if ( target.CancelStateChange ) 
               {
                  string changedFrom = userStates.GetStateName(currentActiveState);
                  string changedTo = userStates.GetStateName(stateChange.ChangeTo);
                  target.OnStateCancel();
                  Debug.LogFormat("SystemStates: state change cancel: {0} -> {1}", changedFrom, changedTo);
                  this.cancelStateChange = true;
                  return;
               } 
               stateIsActive = LoadAndEnterState( stateChange.ChangeTo );
            }
         }

         // If we're done, move onwards.
         if ( stateIsActive )
         {
            string changedFrom = userStates.GetStateName(currentActiveState);
            string changedTo = userStates.GetStateName(stateChange.ChangeTo);
            Debug.LogFormat("SystemStates: state change: {0} -> {1}", changedFrom, changedTo);

            // Add state to stack.
            if ( ! StateIsActive( stateChange.ChangeTo ) )
            {
               stateStack.Push( stateChange.ChangeTo );
            }
               
            currentActiveState = stateChange.ChangeTo;
            stateChange = null;
         }

      }

      /**
       * Returns true if the specified state is currently active.
       * Assumes that the state is only found at one position, 
       * this being the top of the stack.
       */
      bool StateIsActive( int stateID )
      {
         return ( stateStack.Count > 0 && stateStack.Peek() == stateID );
      }

      bool LoadAndEnterState(int state)
      {
         bool loaded = true;
         RegisteredSystemStates target = null;
         if (registeredStates.TryGetValue(state, out target))
         {  
            loaded = target.OnStateLoading(); 
            if (loaded)
            {
               string changedToState = userStates.GetStateName(state);
               Debug.LogFormat("SystemStates: state loaded: {0}", changedToState);
               target.OnStateEnter();
            }
         }
         return loaded;
      }

      /**
       * Call OnStateUnloading() for each state above targetState in the state stack.
       * When all states are unloaded, return true. No state change is permitted
       * mid-unloading.
       */
      bool UnloadStateStack( int targetState )
      {
         bool done = stateStack.Count == 0 || stateStack.Peek() == targetState;
         if ( ! done )
         {
            bool unloaded = true;
            RegisteredSystemStates target = null;
            if (registeredStates.TryGetValue(stateStack.Peek(), out target))
            {
               unloaded = target.OnStateUnloading();
               if( unloaded )
               {
                  target.OnStateExit();
               }
            }

            if( unloaded ) 
            {
               string Unloading = userStates.GetStateName(stateStack.Peek());
               Debug.LogFormat("SystemStates: unloaded state {0}", Unloading);
               stateStack.Pop(); 
            }
         }

         return done;
      }


      /**
       * Call OnStateUpdate() for each state on the stack.
       */
      void UpdateStateStack()
      {
         foreach (int state in stateStack )
         {
            RegisteredSystemStates target = null;
            if ( registeredStates.TryGetValue( state, out target ) )
            {
               target.OnStateUpdate();
            }
         }
      }

      // Stack for keeping track of modal state changes.
      Stack<int> stateStack = new Stack<int>();

      // If the current state was entered by a modal state change, 
      // the state should be exited before returning to the 
      // previous state.
      public int PeekTopState()
      {
         if (stateStack.Count > 0)
         {
            return stateStack.Peek();
         }
         return userStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationRunning);
      }

      public void  ChangeState(int newState, bool nested)
      {
         if (StateChangeInProgress)

         {
            string changedFrom = userStates.GetStateName(currentActiveState);
            string changedTo = userStates.GetStateName(stateChange.ChangeTo);
            Debug.LogWarningFormat("SystemStates: state change already in progress: {0} -> {1}.", changedFrom, changedTo);
            return;
         }
         else if (nested && stateStack.Contains(newState))
         {
            string changedTo = userStates.GetStateName(newState);
            Debug.LogWarningFormat("SystemStates: can't change to nested state that already exist in state stack: {0}.", changedTo);
            return; 
         }
         else if ( stateStack.Count > 0 && stateStack.Peek() == newState )
         {
            string changedTo = userStates.GetStateName(newState);
            Debug.LogWarningFormat("SystemStates: can't change to state which is already on top of state stack: {0}", changedTo);
            return;
         }

         stateChange = new StateChangeRequest(newState,nested);
         stateChange.PreviousState = PeekTopState();
      }

      public void RegisterSystemState( int state, IAppState stateInstance )
      {
         RegisteredSystemStates states = null;
         if ( ! registeredStates.ContainsKey( state ) ) 
         {
            states = new RegisteredSystemStates();
            registeredStates[ state ] = states;
         }
         else
         {
            states = registeredStates[ state ];
         }
         states.AddStateInstance( stateInstance );
      }

      public void UnregisterSystemState( int state, IAppState stateInstance )
      {
         if ( ! registeredStates.ContainsKey( state ) )
         {
            return;
         }

         RegisteredSystemStates states = registeredStates[ state ];
         states.RemoveStateInstance( stateInstance );
      }
   }
}
