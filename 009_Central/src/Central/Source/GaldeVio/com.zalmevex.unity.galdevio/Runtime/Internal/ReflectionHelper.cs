using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace GaldeVio
{

	/// <summary>
	/// ReflectionHelper provides helper methods for working with reflection.
	/// </summary>
	internal static class ReflectionHelper
	{
		#region Private Methods

		private static void GetClasses( Type attributeType, bool onlyStatic, List<Type> classList )
		{
			var domain = AppDomain.CurrentDomain;
			Assembly[] assemblies = domain.GetAssemblies();

			foreach( Assembly assembly in assemblies )
			{
				try
				{
					Type[] assemblyTypes = GetAssemblyTypes( assembly );

					foreach( Type type in assemblyTypes )
					{
						if( type.IsClass && ( !onlyStatic || ( type.IsAbstract && type.IsSealed ) ) )
						{
							object[] attributes = type.GetCustomAttributes( attributeType, false );

							if( attributes != null && attributes.Length > 0 )
								classList.Add( type );
						}
					}
				}
				// Unless we suppress exceptions, Unity doesn't enable us to debug these issues
				catch( Exception ex )
				{
					Debug.LogException( ex );
				}
			}
		}

		private static void GetMethods( Type type, Type attributeType, List<MethodInfo> methodList )
		{
			MethodInfo[] methods = type.GetMethods( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static );

			foreach( MethodInfo methodInfo in methods )
			{
				if( methodInfo.IsStatic == true )
				{
					object[] attributes = methodInfo.GetCustomAttributes( attributeType, false );

					if( attributes != null && attributes.Length == 1 )
						methodList.Add( methodInfo );
				}
			}
		}

		private static Type[] GetCustomAttributeTypes( string attributeName, Type exceptType )
		{
			List<Type> attributeTypes = new List<Type>();

			var domain = AppDomain.CurrentDomain;
			Assembly[] assemblies = domain.GetAssemblies();
			Assembly exceptAssembly = typeof( ReflectionHelper ).Assembly;

			for( int i = 0; i < assemblies.Length; i++ )
			{
				Assembly assembly = assemblies[i];

				if( !ReferenceEquals( assembly, exceptAssembly ) )
				{
					try
					{
						// Not all assemblies retrieved from AppDomain.GetAssemblies can get all types
						Type[] assemblyTypes = GetAssemblyTypes( assembly );

						foreach( Type type in assemblyTypes )
						{
							// Filter out bad types
							if( type.IsNested == false && type.IsGenericTypeDefinition == false
								&& type.IsEnum == false && type.IsValueType == false
								&& type.IsPrimitive == false && type.IsSubclassOf( typeof( Attribute ) ) == true
								&& type.Equals( exceptType ) == false && String.Equals( type.Name, attributeName ) )
							{
								attributeTypes.Add( type );
							}
						}
					}
					catch( Exception ex )
					{
						Debug.LogException( ex );
					}
				}
			}

			return attributeTypes.ToArray();
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Gets the types in the specified assembly, and makes sure the types are fully loaded.
		/// This is important in case the assembly (as with those inside the plug-in folder) are loaded.
		/// </summary>
		/// <param name="assembly">The target assembly.</param>
		/// <returns>The list of types in the assembly.</returns>
		public static Type[] GetAssemblyTypes( Assembly assembly )
		{
			if( assembly == null )
				throw new ArgumentNullException( "assembly" );

			try
			{
				// This can be volatile, but we need Assembly.IsDefined which is unavailable in Unity
				return assembly.GetTypes();
			}
			catch( ReflectionTypeLoadException ex )
			{
				// GetTypes can fail if the DLL is from the Unity plug-in folder, and references other plug-ins
				// therefore, we check to see if the partial list is safe to use

				var types = ex.Types;
				var typeList = new List<Type>();

				for( int i = 0; i < types.Length; i++ )
				{
					try
					{
						// Partial assemblies will have null types, as well as references on other assemblies (in a broken environment)
						if( types[i] != null && ReferenceEquals( types[i].Assembly, assembly ) )
							typeList.Add( types[i] );
					}
					catch
					{
						// Ignore if the types[i] type results in exception
					}
				}

				return typeList.ToArray();
			}
		}

		/// <summary>
		/// Gets an attribute with the specified name.
		/// </summary>
		/// <param name="attributes">The set of attributes.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="searchBaseClasses">if set to <c>true</c> recursively searches the base classes.</param>
		/// <returns>The attribute one was found; otherwise <c>null</c>.</returns>
		public static object GetAttributeWithName( object[] attributes, string attributeName, bool searchBaseClasses )
		{
			if( attributeName == null )
				throw new ArgumentNullException( "attributeName" );

			if( attributes == null )
				return null;

			for( int i = 0; i < attributes.Length; i++ )
			{
				Type attributeType = attributes[i].GetType();

				if( String.Equals( attributeType.Name, attributeName ) == true )
					return attributes[i];

				if( searchBaseClasses == true )
				{
					for( Type baseType = attributeType.BaseType; baseType != null && baseType.Equals( typeof( object ) ) == false; baseType = baseType.BaseType )
					{
						if( String.Equals( baseType.Name, attributeName ) == true )
							return attributes[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Tries to get the value of the property in the specified object.
		/// </summary>
		/// <typeparam name="T">The type of the property.</typeparam>
		/// <param name="obj">The target object.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">Returns the value of the property if the property was defined; otherwise <c>null</c>.</param>
		/// <returns><c>true</c> if the property exists in the cache object; otherwise, <c>false</c>.</returns>
		public static bool TryGetPropertyValue<T>( object obj, string propertyName, out T value )
		{
			if( obj != null )
			{
				Type objType = obj.GetType();
				PropertyInfo propertyInfo = objType.GetProperty( propertyName, BindingFlags.Public | BindingFlags.Instance );

				if( propertyInfo != null && propertyInfo.CanRead == true && propertyInfo.PropertyType.Equals( typeof( T ) ) == true )
				{
					MethodInfo methodInfo = propertyInfo.GetGetMethod( true );

					if( methodInfo != null )
					{
						value = (T)methodInfo.Invoke( obj, null );
						return true;
					}
				}
			}

			value = default( T );
			return false;
		}

		/// <summary>
		/// Matches the method to the specified method requirements.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="allowExtraArguments">if set to <c>true</c> allows extra arguments.</param>
		/// <param name="returnType">Type of the return.</param>
		/// <param name="parameterTypes">The parameter types, in order.</param>
		/// <returns><c>true</c> if the method matches the requirements; otherwise, <c>false</c>.</returns>
		public static bool MatchMethodRequirements( MethodInfo method, bool allowExtraArguments, Type returnType, params Type[] parameterTypes )
		{
			if( method == null )
				throw new ArgumentNullException( "method" );

			if( parameterTypes == null )
				throw new ArgumentNullException( "parameterTypes" );

			// Empty requirements are okay
			if( parameterTypes.Length == 0 )
				return true;

			if( returnType == null )
				returnType = typeof( void );

			Type methodReturnType = method.ReturnType;

			if( methodReturnType == null )
				methodReturnType = typeof( void );

			if( methodReturnType.Equals( returnType ) == false )
				return false;

			ParameterInfo[] parameters = method.GetParameters();

			if( parameters == null || parameters.Length < parameterTypes.Length )
				return false;

			if( allowExtraArguments == false && parameters.Length != parameterTypes.Length )
				return false;

			for( int i = 0; i < parameterTypes.Length; i++ )
			{
				if( parameters[i].ParameterType.Equals( parameterTypes[i] ) == false )
					return false;
			}

			return true;
		}

		/// <summary>
		/// Filters the methods by the specified requirements.
		/// </summary>
		/// <param name="methods">The methods to filter.</param>
		/// <param name="allowExtraArguments">if set to <c>true</c> enables additional arguments.</param>
		/// <param name="logErrors">if set to <c>true</c> logs methods that do not match.</param>
		/// <param name="returnType">The required return type.</param>
		/// <param name="parameterTypes">The required parameter types, in the required order.</param>
		/// <returns>A list of filtered methods that meet the criterion.</returns>
		public static MethodInfo[] FilterMethodsByRequirements( MethodInfo[] methods, bool allowExtraArguments, bool logErrors, Type returnType, params Type[] parameterTypes )
		{
			if( methods == null )
				throw new ArgumentNullException( "methods" );

			if( parameterTypes == null )
				throw new ArgumentNullException( "parameterTypes" );

			if( returnType == null )
				returnType = typeof( void );

			var filteredMethods = new List<MethodInfo>( methods.Length );

			for( int i = 0; i < methods.Length; i++ )
			{
				MethodInfo methodInfo = methods[i];

				if( MatchMethodRequirements( methodInfo, allowExtraArguments, returnType, parameterTypes ) == true )
				{
					filteredMethods.Add( methodInfo );
				}
				else if( logErrors == true )
				{
					string expectedSignature = GetMethodSignature( returnType, parameterTypes, allowExtraArguments );

					Debug.LogErrorFormat( "The method [{0}] on type [{1}] did not match required method signature: {2}",
						methodInfo.Name, methodInfo.DeclaringType.FullName, expectedSignature );
				}
			}

			return filteredMethods.ToArray();
		}

		/// <summary>
		/// Gets a type for all types containing the specified custom attribute, including those custom attribute based declarations.
		/// </summary>
		/// <typeparam name="TAttr">The type of the attribute.</typeparam>
		/// <param name="onlyStatic">if set to <c>true</c> only returns types that are static.</param>
		/// <returns>The type of all classes containing the custom attribute.</returns>
		public static Type[] GetClasses<TAttr>( bool onlyStatic )
			where TAttr : System.Attribute
		{
			var classList = new List<Type>();

			GetClasses( typeof( TAttr ), onlyStatic, classList );

			// Some applications will declare custom attributes, which inherit from the attribute type we are checking for
			// in GetClasses, so we need to find his type of thing
			Type[] customAttributeTypes = GetCustomAttributeTypes( typeof( TAttr ).Name, typeof( TAttr ) );

			foreach( Type customAttributeType in customAttributeTypes )
				GetClasses( customAttributeType, onlyStatic, classList );

			return classList.ToArray();
		}

		/// <summary>
		/// Gets the methods on the specified type that are static (of any access level) that have the specified custom attribute.
		/// </summary>
		/// <typeparam name="TAttr">The attribute to search for.</typeparam>
		/// <param name="type">The type to search on.</param>
		/// <returns>The list of static methods that have the custom attribute.</returns>
		public static MethodInfo[] GetMethods<TAttr>( Type type )
			where TAttr : System.Attribute
		{
			var methodList = new List<MethodInfo>();

			GetMethods( type, typeof( TAttr ), methodList );

			// Some applications will declare custom attributes, which inherit from the attribute type we are checking for
			// in GetClasses, so we need to find his type of thing
			Type[] customAttributeTypes = GetCustomAttributeTypes( typeof( TAttr ).Name, typeof( TAttr ) );

			foreach( Type customAttributeType in customAttributeTypes )
				GetMethods( type, customAttributeType, methodList );

			return methodList.ToArray();
		}

		/// <summary>
		/// Gets a user-friendly method signature with the specified parameters.
		/// </summary>
		/// <param name="returnType">Type of the return.</param>
		/// <param name="parameterTypes">The parameter types.</param>
		/// <param name="extraParameters">if set to <c>true</c> allows extra parameters.</param>
		/// <returns>The method signature.</returns>
		public static string GetMethodSignature( Type returnType, Type[] parameterTypes, bool extraParameters )
		{
			var builder = new StringBuilder( 1000 );

			builder.Append( returnType.FullName );
			builder.Append( " (" );

			for( int i = 0; i < parameterTypes.Length; i++ )
			{
				if( i > 0 )
					builder.Append( ", " );

				builder.Append( parameterTypes[i].FullName );
			}

			if( extraParameters == true )
			{
				if( parameterTypes.Length > 0 )
					builder.Append( ", " );

				builder.Append( "..." );
			}

			builder.Append( ')' );

			return builder.ToString();
		}

		/// <summary>
		/// Gets the default value for the specified type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The default value for the type, if available; otherwise null.</returns>
		public static object GetDefaultValue( Type type )
		{
			if( type.IsValueType == true )
				return Activator.CreateInstance( type );

			return null;
		}

		#endregion
	}
}
