/*
 * Holds process-wide flags and a backend version number in static fields, and lets any code
 * subscribe to their changes through six events backed by private delegate fields. Each property
 * setter compares the new value with the stored one and, only when they differ, stores it and then
 * invokes the matching delegate with the stored value if a handler is attached. Writing the same
 * value twice therefore raises no second notification. Handlers run synchronously inside the
 * setter, on whichever thread performed the write.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace AppSystem
{
   /**
    *  This class is a wrapper for the inter-state variables that need to
    *  be accessed from every state or part of the code.
    *
    */
   public static class AppStateVariables
   {
      // Define state changed event handlers
      public delegate void BackendVersionChanged(System.Int64 backendApplicationVersion);
      /// <summary>
      /// One signature serves both the outdated and the unsupported events, each through its own
      /// delegate field.
      /// </summary>
      public delegate void BackendVersionStatusChanged(bool backendVersionStatus);
      public delegate void CellularNetworkChanged(bool cellularNetwork);
      /// <summary>
      /// Shared by the network access and backend access events.
      /// </summary>
      public delegate void AccessAvailableChanged(bool accessAvailable);

      /// <summary>
      /// The delegate fields start null and the add/remove accessors combine into them, so null
      /// means no subscribers; every setter checks for null before invoking.
      /// </summary>
      private static BackendVersionChanged onBackendVersionChanged = null;
      private static BackendVersionStatusChanged onBackendVersionUnsupported = null;
      private static BackendVersionStatusChanged onBackendVersionOutdated = null;
      private static CellularNetworkChanged onCellularNetworkChanged = null;
      private static AccessAvailableChanged onNetworkAccessChanged = null;
      private static AccessAvailableChanged onBackendAccessChanged = null;

      /// <summary>
      /// The custom accessors forward to the private field, so only this class can raise the event;
      /// unsubscribing needs the same delegate that was added.
      /// </summary>
      public static event BackendVersionChanged OnBackendVersionChanged
      {
         add { onBackendVersionChanged += value; }
         remove { onBackendVersionChanged -= value; }
      }

      public static event BackendVersionStatusChanged OnBackendVersionUnsupported
      {
         add { onBackendVersionUnsupported += value; }
         remove { onBackendVersionUnsupported -= value; }
      }

      public static event BackendVersionStatusChanged OnBackendVersionOutdated
      {
         add { onBackendVersionOutdated += value; }
         remove { onBackendVersionOutdated -= value; }
      }

      public static event CellularNetworkChanged OnCellularNetworkChanged
      {
         add { onCellularNetworkChanged += value; }
         remove { onCellularNetworkChanged -= value; }
      }

      public static event AccessAvailableChanged OnNetworkAccessChanged
      {
         add { onNetworkAccessChanged += value; }
         remove { onNetworkAccessChanged -= value; }
      }

      public static event AccessAvailableChanged OnBackendAccessChanged
      {
         add { onBackendAccessChanged += value; }
         remove { onBackendAccessChanged -= value; }
      }

      /// <summary>
      /// A static Int64 starts at zero, so assigning a nonzero version first raises
      /// OnBackendVersionChanged, while assigning zero first raises nothing.
      /// </summary>
      private static System.Int64 backendApplicationVersion; // notify client if this is changed from the main menu
      private static bool backendVersionOutdated = false;
      private static bool backendVersionUnsupported = false;
      private static bool cellularNetwork = false; // true if the device has cellular network connection i.e. the device is a phone.
      private static bool networkAccessAvailable = false;
      private static bool backendAccessAvailable = false;

      public static System.Int64 BackendApplicationVersion
      {
         get { return backendApplicationVersion; }
         set
         {
            // Equality guard: with 5 stored, setting 5 neither writes nor notifies; setting 6
            // stores 6 and passes 6 to subscribers.
            if (backendApplicationVersion != value)
            {
               backendApplicationVersion = value;
               // Skipping the call when no handler is attached avoids a NullReferenceException.
               if (onBackendVersionChanged != null)
               {
                  onBackendVersionChanged(backendApplicationVersion);
               }
            }
         }
      }

      public static bool BackendVersionOutdated
      {
         get { return backendVersionOutdated; }
         set
         {
            if (backendVersionOutdated != value)
            {
               backendVersionOutdated = value;
               // Only outdated subscribers are notified here; the unsupported flag has its own
               // delegate even though the type is shared.
               if (onBackendVersionOutdated != null)
               {
                  onBackendVersionOutdated(backendVersionOutdated);
               }
            }
         }
      }

      public static bool BackendVersionUnsupported
      {
         get { return backendVersionUnsupported; }
         set
         {
            if (backendVersionUnsupported != value)
            {
               backendVersionUnsupported = value;
               if (onBackendVersionUnsupported != null)
               {
                  onBackendVersionUnsupported(backendVersionUnsupported);
               }
            }
         }
      }

      public static bool CellularNetwork
      {
         get { return cellularNetwork; }
         set
         {
            if (cellularNetwork != value)
            {
               cellularNetwork = value;
               if (onCellularNetworkChanged != null)
               {
                  onCellularNetworkChanged(cellularNetwork);
               }
            }
         }
      }

      public static bool NetworkAccessAvailable
      {
         get { return networkAccessAvailable; }
         set
         {
            if (networkAccessAvailable != value)
            {
               networkAccessAvailable = value;
               if (onNetworkAccessChanged != null)
               {
                  onNetworkAccessChanged(networkAccessAvailable);
               }
            }
         }
      }

      public static bool BackendAccessAvailable
      {
         get { return backendAccessAvailable; }
         set { 
            // The field is written before the handler runs, so reading BackendAccessAvailable
            // inside a handler already returns the new value.
            if (backendAccessAvailable != value) {
               backendAccessAvailable = value; 
               if (onBackendAccessChanged != null) {
                  onBackendAccessChanged(backendAccessAvailable);
               }
            }
         }
      }
   }
}
