/*
 * Maps state names to integer ids and back through two dictionaries and registers the three
 * default states in every constructor. Ids come from a static counter shared by all instances, so
 * a second UserStates gets 3, 4 and 5 for its defaults. Registering a duplicate name, or looking
 * up an unknown name or id, throws InvalidOperationException instead of overwriting or returning a
 * default.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AppSystem
{
   /*
    *  UserStates define the states as keys 
    *  and state ids in the state dictionary.
    */
   public class UserStates
   {
      public enum DefaultStates
      {
         ApplicationStarted,
         ApplicationSplash,
         ApplicationRunning,
       }

      private Dictionary<string, int> stateID = new Dictionary<string, int>();
      private Dictionary<int, string> stateName = new Dictionary<int, string>();

      /// <summary>
      /// Static and never reset, so ids are unique across all instances but start at zero only for
      /// the first one.
      /// </summary>
      private static int stateCount = 0;

      public UserStates()
      {
         RegisterUserState(DefaultStates.ApplicationStarted.ToString());
         RegisterUserState( DefaultStates.ApplicationSplash.ToString());
         RegisterUserState( DefaultStates.ApplicationRunning.ToString());

      }

      public int RegisterUserState(string state)
      {
         if (stateID.ContainsKey(state))
         {
            string errorMessage = string.Format("State name '{0}' is already registered.", state);
            throw new System.InvalidOperationException(errorMessage);
         }

         // Post-increment: the first registration gets 0 and the counter moves to 1.
         int id = stateCount++;
         stateID[state] = id;
         stateName[id] = state;
         return id;
      }

      public int GetDefaultStateID(DefaultStates state)
      {
         // The lookup uses the enum member's name, which matches the constructor registering the
         // defaults with ToString().
         string stateIDKey = state.ToString();
         if (!stateID.ContainsKey(stateIDKey))
         {
            string errorMessage = string.Format("The default states {0} hasn't been registered.", state);
            throw new System.InvalidOperationException(errorMessage);
         }
         return stateID[stateIDKey];
      }

      public int GetUserStateID(string state)
      {
         if (!stateID.ContainsKey(state))
         {
            string errorMessage = string.Format("State name '{0}' isn't registered.", state);
            throw new System.InvalidOperationException(errorMessage);
         }
         return stateID[state];
      }

      public string GetStateName(int id)
      {
         if (!stateName.ContainsKey(id))
         {
            string errorMessage = string.Format("No state registered with id ({0}).", id);
            throw new System.InvalidOperationException(errorMessage);
         }
         return stateName[id];
      }
   }
}
