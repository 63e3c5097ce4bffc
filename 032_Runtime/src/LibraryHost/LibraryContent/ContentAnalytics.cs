/*
 * Routes correct and incorrect interaction reports to the IContentAnalytics implementation
 * installed through SetAnalytics. While none is installed, the reports are written to the Unity
 * log instead.
 */
namespace LibraryContent
{
   using UnityEngine;

   public static class ContentAnalytics
   {
      private static IContentAnalytics contentAnalytics;

      public static void ReportCorrectInteraction(string id, object context)
      {
         if (contentAnalytics != null)
         {
            contentAnalytics.ReportCorrectInteraction(id, context);
         }
         else
         {
            Debug.LogFormat("ContentAnalytics.ReportCorrectInteraction({0}, {1})", context, id);
         }
      }

      public static void ReportIncorrectInteraction(string id, object context)
      {
         if (contentAnalytics != null)
         {
            contentAnalytics.ReportIncorrectInteraction(id, context);
         }
         else
         {
            Debug.LogFormat("ContentAnalytics.ReportIncorrectInteraction({0}, {1})", context, id);
         }
      }

      public static void SetAnalytics(IContentAnalytics impl)
      {
         // Passing null switches back to log-only reporting, and each call replaces any earlier
         // implementation.
         contentAnalytics = impl;
      }
   }
}
