using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GaldeVio.Components
{

	/// <summary>
	/// CommunicationInitializer ensures that the communication system is initialized properly.
	/// </summary>
	[AddComponentMenu( "Initializers/GaldeVio Communication Initializer" )]
	public sealed class CommunicationInitializer : MonoBehaviour
	{
		private void Awake()
		{
			try
			{
				RuntimeHelpers.RunClassConstructor( typeof( Communicator ).TypeHandle );
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}

			// Destroy this initializer
			Destroy( this );
		}
	}
}
