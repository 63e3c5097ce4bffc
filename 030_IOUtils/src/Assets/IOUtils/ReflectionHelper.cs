using System;
using System.Reflection;
using UnityEngine;

namespace IOUtils
{
  internal static class ReflectionHelper
  {
    /// Gets type of class that implemets specified type.
    /// <param name="implType">Base class or interface type.</param>
    public static Type FindImplementationType(Type implType)
    {
      var appDomain = System.AppDomain.CurrentDomain;
      var assemblies = appDomain.GetAssemblies();
      foreach (var assembly in assemblies) {
        try {
          var types = assembly.GetTypes();
          foreach(var type in types)
          {
            if (!type.IsAbstract && type.IsClass && implType.IsAssignableFrom(type)) {
              return type;
            }
          }
        } catch {
          continue;
        }
      }
      return null;
    }
    /// Finds class that implements specified type and return its instance.
    /// T Base class or interface.
    public static T FindImplementation<T>() where T : class
    {
      var type = FindImplementationType(typeof(T));
      if (type != null) {
        return System.Activator.CreateInstance(type) as T;
      }
      return null;
    }
  }
}
