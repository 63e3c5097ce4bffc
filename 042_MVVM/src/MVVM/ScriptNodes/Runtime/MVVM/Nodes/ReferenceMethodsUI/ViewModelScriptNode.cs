/*
 * Base node that caches a configured view model type and notifies subclasses through
 * OnViewModelTypeChanged only when that type actually changes.
 */
using System;
using CalmScript;

namespace MVVM.ScriptNodes
{
	internal abstract class ViewModelScriptNode : ScriptNode, IViewModelInputType
    {
        public Type ViewModelType
        {
            get { return configuredType; }
        }

        private Type configuredType = null;

        /// <summary>
        /// Types are compared by reference. Setting A then A again notifies once, while A then null
        /// notifies with null.
        /// </summary>
        protected void EvaluateModifiedType(Type modifiedType, Type allowedBaseType)
        {
            bool hasChanged;

            if (modifiedType != null)
            {
                hasChanged = modifiedType != configuredType;

                configuredType = modifiedType;
            }
            else
            {
                hasChanged = null != configuredType;

                configuredType = null;
            }

            if (hasChanged)
            {
                OnViewModelTypeChanged(configuredType);
            }
        }

        protected abstract void OnViewModelTypeChanged(System.Type newType);
	}
}
