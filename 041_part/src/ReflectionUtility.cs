using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MVVM.Actions;
using MVVM.Data;
using UnityEngine.Events;

namespace MVVM
{
    /// <summary>
    /// What views and view models offer to bindings, found by reflection.
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// Whether the members of base classes are listed.
        /// </summary>
        public enum BaseClassAccess
        {
            /// <summary>Only the members the type itself declares.</summary>
            Exclude
        }

        /// <summary>
        /// Which members are listed by their visibility.
        /// </summary>
        public enum VisibilityAccess
        {
            /// <summary>Only the public members.</summary>
            Visisble
        }

        private const BindingFlags ViewModelMemberFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// The public properties of a view type that hold a UnityEvent, such as a button's click event.
        /// </summary>
        public static PropertyInfo[] GetMemberEventProperties(Type type, bool includeAncestors)
        {
            return GetViewProperties(type, includeAncestors)
                .Where(p => p.CanRead && typeof(UnityEventBase).IsAssignableFrom(p.PropertyType))
                .ToArray();
        }

        /// <summary>
        /// The public properties of a view type that data can be written to.
        /// </summary>
        public static PropertyInfo[] GetMemberProperties(Type type, bool includeAncestors)
        {
            return GetViewProperties(type, includeAncestors)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .ToArray();
        }

        /// <summary>
        /// The actions of a view model type.
        /// </summary>
        public static ActionBindingStatic[] ListAvailableStaticActions(Type type)
        {
            return ListAvailableRuntimeActions(type).Select(a => a.StaticData).ToArray();
        }

        /// <summary>
        /// The data of a view model type.
        /// </summary>
        public static DataBindingStatic[] ListAvailableStaticData(Type type)
        {
            return ListAvailableRuntimeData(type).Select(d => d.StaticData).ToArray();
        }

        /// <summary>
        /// The configuration methods of a view model type: its public instance methods that are neither actions nor
        /// property accessors.
        /// </summary>
        public static MethodInfo[] GetMemberMethods(Type type, BaseClassAccess baseClassAccess, VisibilityAccess visibilityAccess)
        {
            if (type == null)
            {
                return new MethodInfo[0];
            }

            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            if (baseClassAccess == BaseClassAccess.Exclude)
            {
                flags |= BindingFlags.DeclaredOnly;
            }

            return type.GetMethods(flags)
                .Where(m => !m.IsSpecialName && !m.IsDefined(typeof(ActionAttribute), false))
                .ToArray();
        }

        internal static ActionBindingRuntime[] ListAvailableRuntimeActions(Type type)
        {
            List<ActionBindingRuntime> actions = new List<ActionBindingRuntime>();
            if (type != null)
            {
                foreach (MethodInfo method in type.GetMethods(ViewModelMemberFlags))
                {
                    ActionAttribute attribute = method.GetCustomAttribute<ActionAttribute>(false);
                    if (attribute != null)
                    {
                        actions.Add(new ActionBindingRuntime(method, attribute));
                    }
                }
            }

            return actions.ToArray();
        }

        internal static DataBindingRuntime[] ListAvailableRuntimeData(Type type)
        {
            List<DataBindingRuntime> data = new List<DataBindingRuntime>();
            if (type != null)
            {
                foreach (PropertyInfo property in type.GetProperties(ViewModelMemberFlags))
                {
                    DataAttribute attribute = property.GetCustomAttribute<DataAttribute>(false);
                    if (attribute != null)
                    {
                        data.Add(new DataBindingRuntime(property, attribute));
                    }
                }
            }

            return data.ToArray();
        }

        private static IEnumerable<PropertyInfo> GetViewProperties(Type type, bool includeAncestors)
        {
            if (type == null)
            {
                return new PropertyInfo[0];
            }

            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            if (!includeAncestors)
            {
                flags |= BindingFlags.DeclaredOnly;
            }

            return type.GetProperties(flags);
        }
    }
}
