/*
 * Marks classes whose static constructors Communicator runs during startup, before it registers
 * CentralUser classes.
 */
using System;

namespace GaldeVio
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CommunicationInitializerAttribute : Attribute
	{}
}
