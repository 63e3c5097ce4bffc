/*
 * Holds the payment code's version string, also parsed into a Version.
 */
using System;

namespace Payment {
	public static class PaymentVersion {
		public const string VersionString = "0.14.0";
		public const string DLLVersionString = "0.0.0";

		public readonly static Version Version = new Version(PaymentVersion.VersionString);
	}
}
