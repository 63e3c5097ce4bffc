/*
 * Discovers, by reflection, which methods of an object carry an ActionAttribute and which
 * properties carry a DataAttribute. It wraps each pairing of member and attribute in an ActionInfo
 * or DataInfo. Both methods work the same way: they read the runtime type, scan public and
 * non-public, instance and static members, and return an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.Data;

namespace FenlaTra.MVVM
{
    public static class ReflectionUtility
    {
        public static ActionInfo[] ListAvailableActions(object actionOwner)
        {
            Type type = actionOwner.GetType();
            List<ActionInfo> actionInfos = new List<ActionInfo>();

            // The flags take in non-public and static members, so private action methods are found
            // too. FlattenHierarchy adds the public and protected static members of base types.
            MethodInfo[] methodInfos = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            for (int i = 0; i < methodInfos.Length; i++)
            {
                MethodInfo methodInfo = methodInfos[i];
                // Because inherit is false, only attributes applied directly to this method are
                // returned. One entry is added per attribute found, so a method carrying two
                // ActionAttributes yields two ActionInfos.
                object[] attributes = methodInfo.GetCustomAttributes(typeof(ActionAttribute), false);

                foreach (ActionAttribute actionAttribute in attributes)
                {
                    if (actionAttribute == null) continue;

                    ActionInfo actionInfo = new ActionInfo(methodInfo, actionAttribute);
                    actionInfos.Add(actionInfo);
                }
            }

            return actionInfos.ToArray();
        }

        public static DataInfo[] ListAvailableData(object dataOwner)
        {
            Type type = dataOwner.GetType();
            List<DataInfo> dataInfos = new List<DataInfo>();

            // Same scan as ListAvailableActions, applied to properties and DataAttribute. An
            // object with no marked properties yields an empty array, not null.
            PropertyInfo[] propertyInfos = type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            for (int i = 0; i < propertyInfos.Length; i++)
            {
                PropertyInfo propertyInfo = propertyInfos[i];
                object[] attributes = propertyInfo.GetCustomAttributes(typeof(DataAttribute), false);

                foreach (DataAttribute dataAttribute in attributes)
                {
                    if (dataAttribute == null) continue;

                    DataInfo dataInfo = new DataInfo(propertyInfo, dataAttribute);
                    dataInfos.Add(dataInfo);
                }
            }

            return dataInfos.ToArray();
        }
    }
}
