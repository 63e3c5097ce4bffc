/*
 * Holds process-wide static settings for the backend client and builds the header strings derived
 * from them. Setters clean their input as it arrives. Empty user agents fall back to a default,
 * and the timeout and concurrency values are clamped to a floor. Each accepted-languages
 * assignment is validated and at once turned into a cached, weighted header string.
 * MakeUserAgentString is a separate builder: it cleans an application name and version, rewrites a
 * free-form platform description through CorrectSystemInfo, and appends this library's own name
 * and version, returning the string without storing it.
 */
using System;
using System.Globalization;
using System.Text;

namespace BackendAPI
{
	public static class Configuration
	{
		/// <summary>
		/// Null or empty values reset to the library default "BackendAPINET/0.45.0", so the getter
		/// never yields an empty string after a set.
		/// </summary>
		public static string UserAgent
		{
			get
			{
				return Configuration.userAgent;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					Configuration.userAgent = value;
				}
				else
				{
					Configuration.userAgent = Configuration.DefaultUserAgent;
				}
			}
		}

		public static string[] AcceptLanguages
		{
			get
			{
				return Configuration.acceptLanguages;
			}
			set
			{
				// Null or empty input restores the default list holding "en"; otherwise every
				// element is cleaned into a new array, so later edits to the caller's array do not
				// reach this setting.
				if (value != null && value.Length != 0)
				{
					string[] array = new string[value.Length];
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] == null)
						{
							throw new ArgumentException(string.Format("The element {0} is null.", i), "value");
						}
						array[i] = Configuration.FixLanguage(value[i]);
						// Checked after cleaning, so "e1" shrinks to "e" and is rejected, while
						// "en_US" becomes "en-US" and passes.
						if (array[i].Length < 2)
						{
							throw new ArgumentException(string.Format("The element {0} is not a valid language code: {1}", i, array[i]), "value");
						}
					}
					// Stored only after the whole loop passes, so an invalid element throws and
					// leaves the previous list and its header string untouched.
					Configuration.acceptLanguages = array;
				}
				else
				{
					Configuration.acceptLanguages = Configuration.DefaultAcceptLanguages;
				}
				// Rebuilt on every set, including the fallback path, so the cached header string
				// is refreshed together with the list.
				Configuration.acceptedLanguagesStr = Configuration.GetAcceptedLanguagesString(Configuration.acceptLanguages);
			}
		}

		public static int RequestTimeout
		{
			get
			{
				return Configuration.requestTimeout;
			}
			set
			{
				// Values below 2000 are raised to 2000; the initial value is 10000.
				Configuration.requestTimeout = Math.Max(value, 2000);
			}
		}

		public static bool PreferSyncRequests
		{
			get
			{
				return Configuration.preferSyncRequests;
			}
			set
			{
				Configuration.preferSyncRequests = value;
			}
		}

		[Obsolete("The Configuration.RequestReadWriteTimeout property has been deprecated without a replacement and will be removed.", true)]
		public static int RequestReadWriteTimeout
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		[Obsolete("The Configuration.RequestProxy property has been deprecated without a replacement and will be removed.", true)]
		public static System.Net.IWebProxy RequestProxy
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public static APIEndpoints APIEndpoints
		{
			get
			{
				return Configuration.apiEndpoints;
			}
		}

		[Obsolete("The Configuration.MinConcurrentRequests property has been deprecated without a replacement and will be removed.", true)]
		public static int MinConcurrentRequests
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public static int MaxConcurrentRequests
		{
			get
			{
				return Configuration.maxConcurrentRequests;
			}
			set
			{
				// Zero or negative input gives a limit of 1; the initial value is 12.
				Configuration.maxConcurrentRequests = Math.Max(1, value);
			}
		}

		public static bool InvokeCallbacksOnMainThread
		{
			get
			{
				return Configuration.invokeCallbacksOnMainThread;
			}
			set
			{
				Configuration.invokeCallbacksOnMainThread = value;
			}
		}

		internal static string AcceptedLanguagesString
		{
			get
			{
				return Configuration.acceptedLanguagesStr;
			}
		}

		private static string DefaultUserAgent
		{
			get
			{
				return Configuration.BackendUserAgentInfo.ToString();
			}
		}

		private static Configuration.UserAgentInfo BackendUserAgentInfo
		{
			get
			{
				return new Configuration.UserAgentInfo("BackendAPINET", "0.45.0", null);
			}
		}

		static Configuration()
		{
			Configuration.userAgent = string.Format("{0}/{1}", Configuration.BackendName, "0.45.0");
		}

		/// <summary>
		/// Keeps only ASCII letters, dropping digits, spaces and punctuation: "My Game 2!" becomes
		/// "MyGame".
		/// </summary>
		private static string FixUserAgentName(string name)
		{
			StringBuilder stringBuilder = new StringBuilder(name.Length);
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
				{
					stringBuilder.Append(c);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Matches a lowercased copy against known platform prefixes and returns browser-style
		/// system info when a version parses; an unknown prefix or unparsable version returns the
		/// input unchanged, in its original case.
		/// </summary>
		private static string CorrectSystemInfo(string systemInfo)
		{
			string text = systemInfo.ToLower();
			if (text.StartsWith("windows "))
			{
				Version version = null;
				// The search for '(' starts just past "windows"; "windows 10 (10.0.19041) 64bit"
				// parses 10.0.19041 and, with the "64bit" marker, yields "Windows NT 10.0; Win64;
				// x64".
				int num = text.IndexOf('(', 7);
				if (num != -1)
				{
					num++;
					int num2 = text.IndexOf(')', num);
					if (num2 != -1)
					{
						string s = text.Substring(num, num2 - num).Trim();
						if (s.Length > 0)
						{
							try
							{
								version = new Version(s);
							}
							catch
							{
							}
						}
					}
				}
				if (version != null && version.Major != -1 && version.Minor != -1)
				{
					if (text.Contains("64bit"))
					{
						return string.Format("Windows NT {0}.{1}; Win64; x64", version.Major, version.Minor);
					}
					return string.Format("Windows NT {0}.{1}", version.Major, version.Minor);
				}
			}
			else if (text.StartsWith("mac os x "))
			{
				Version version2 = null;
				string[] array = text.Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				// Tokens 0 to 2 are "mac", "os" and "x"; the first later token that parses as a
				// Version wins, and since Version needs at least two parts a lone "10" is skipped.
				// "mac os x 10.15.7 64bit" gives "Macintosh; Intel Mac OS X 10_15_7; x86_64".
				for (int i = 3; i < array.Length; i++)
				{
					try
					{
						version2 = new Version(array[i]);
					}
					catch
					{
						continue;
					}
					break;
				}
				if (version2 != null && version2.Major != -1 && version2.Minor != -1)
				{
					bool flag = text.Contains("64bit");
					if (version2.Build != -1)
					{
						if (flag)
						{
							return string.Format("Macintosh; Intel Mac OS X {0}_{1}_{2}; x86_64", version2.Major, version2.Minor, version2.Build);
						}
						return string.Format("Macintosh; Intel Mac OS X {0}_{1}_{2}", version2.Major, version2.Minor, version2.Build);
					}
					else
					{
						if (flag)
						{
							return string.Format("Macintosh; Intel Mac OS X {0}_{1}; x86_64", version2.Major, version2.Minor);
						}
						return string.Format("Macintosh; Intel Mac OS X {0}_{1}", version2.Major, version2.Minor);
					}
				}
			}
			else if (text.StartsWith("android "))
			{
				Version version3 = null;
				// Reads the integer after "api-" up to the next space or the end: "android os
				// 4.4.2 / api-19 (kot49h)" yields level 19, version 4.4 and "Linux; U; Android
				// 4.4".
				int num2 = text.IndexOf("api-", 8);
				if (num2 != -1)
				{
					num2 += 4;
					int num3 = text.IndexOf(' ', num2);
					if (num3 == -1)
					{
						num3 = text.Length;
					}
					int apiLevel;
					if (int.TryParse(text.Substring(num2, num3 - num2).Trim(), out apiLevel))
					{
						version3 = Configuration.GetAndroidVersion(apiLevel);
					}
				}
				if (version3 != null && version3.Major != -1 && version3.Minor != -1)
				{
					if (version3.Build != -1)
					{
						return string.Format("Linux; U; Android {0}.{1}.{2}", version3.Major, version3.Minor, version3.Build);
					}
					return string.Format("Linux; U; Android {0}.{1}", version3.Major, version3.Minor);
				}
			}
			else if (text.StartsWith("iphone "))
			{
				Version version4 = null;
				string[] array2 = text.Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				// Starts at token 1 to skip "iphone"; "iphone os 9.3" gives "iPhone; CPU iPhone OS
				// 9_3 like Mac OS X", and any third version part is dropped.
				for (int j = 1; j < array2.Length; j++)
				{
					try
					{
						version4 = new Version(array2[j]);
					}
					catch
					{
						continue;
					}
					break;
				}
				if (version4 != null && version4.Major != -1 && version4.Minor != -1)
				{
					return string.Format("iPhone; CPU iPhone OS {0}_{1} like Mac OS X", version4.Major, version4.Minor);
				}
			}
			else if (text.StartsWith("ipad "))
			{
				Version version5 = null;
				string[] array3 = text.Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int k = 1; k < array3.Length; k++)
				{
					try
					{
						version5 = new Version(array3[k]);
					}
					catch
					{
						continue;
					}
					break;
				}
				if (version5 != null && version5.Major != -1 && version5.Minor != -1)
				{
					return string.Format("iPad; CPU OS {0}_{1} like Mac OS X", version5.Major, version5.Minor);
				}
			}
			return systemInfo;
		}

		/// <summary>
		/// Keeps ASCII letters and hyphens and turns underscores into hyphens, so "en_US" becomes
		/// "en-US" and "pt BR" becomes "ptBR".
		/// </summary>
		private static string FixLanguage(string name)
		{
			StringBuilder stringBuilder = new StringBuilder(name.Length);
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '-')
				{
					stringBuilder.Append(c);
				}
				else if (c == '_')
				{
					stringBuilder.Append('-');
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The first language gets no weight and each later one gets 1 minus index over count,
		/// rounded to one decimal and printed with the invariant culture so the separator is a dot.
		/// For example, "en", "de", "fr" give "en, de;q=0.7, fr;q=0.3". Callers here pass only the
		/// default list or a validated non-empty one.
		/// </summary>
		private static string GetAcceptedLanguagesString(string[] languages)
		{
			StringBuilder stringBuilder = new StringBuilder(200);
			double num = 1.0 / (double)languages.Length;
			for (int i = 0; i < languages.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.Append(languages[i]);
				if (i > 0)
				{
					double value = Math.Round(1.0 - (double)i * num, 1);
					stringBuilder.Append(";q=");
					stringBuilder.Append(value.ToString(CultureInfo.InvariantCulture));
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Levels below 1 clamp to the first entry and high levels to the last; otherwise the entry
		/// at apiLevel minus one is used, so level 19 reads index 18, which is 4.4.
		/// </summary>
		private static Version GetAndroidVersion(int apiLevel)
		{
			if (apiLevel < 1)
			{
				return Configuration.AndroidAPIVersions[0];
			}
			if (apiLevel >= Configuration.AndroidAPIVersions.Length - 1)
			{
				return Configuration.AndroidAPIVersions[Configuration.AndroidAPIVersions.Length - 1];
			}
			return Configuration.AndroidAPIVersions[apiLevel - 1];
		}

		[Obsolete("The Configuration.SetupProxy method has been deprecated without a replacement and will be removed.", true)]
		public static void SetupProxy(Uri proxyAddress)
		{
		}

		[Obsolete("The Configuration.SetupProxy method has been deprecated without a replacement and will be removed.", true)]
		public static void SetupProxy(Uri proxyAddress, System.Net.ICredentials credentials)
		{
		}

		[Obsolete("The Configuration.SetupSystemProxy method has been deprecated without a replacement and will be removed.", true)]
		public static void SetupSystemProxy()
		{
		}

		[Obsolete("The Configuration.DetachProxy method has been deprecated without a replacement and will be removed.", true)]
		public static void DetachProxy()
		{
		}

		public static string MakeUserAgentString(string applicationName, string version, string systemInfo = null)
		{
			if (applicationName == null)
			{
				throw new ArgumentNullException("applicationName");
			}
			if (version == null)
			{
				throw new ArgumentNullException("version");
			}
			applicationName = Configuration.FixUserAgentName(applicationName);
			if (applicationName.Length == 0)
			{
				throw new ArgumentException("The application name is not valid.", "applicationName");
			}
			Version version2;
			try
			{
				version2 = new Version(version);
			}
			catch
			{
				throw new ArgumentException("The version string is not valid.", "version");
			}
			if (version2.Major != -1 && version2.Minor != -1 && version2.Build != -1 && version2.Revision != -1)
			{
				version = string.Format("{0}.{1}.{2}.{3}", new object[]
				{
					version2.Major,
					version2.Minor,
					version2.Build,
					version2.Revision
				});
			}
			else if (version2.Major != -1 && version2.Minor != -1 && version2.Build != -1)
			{
				version = string.Format("{0}.{1}.{2}", version2.Major, version2.Minor, version2.Build);
			}
			else if (version2.Major != -1 && version2.Minor != -1)
			{
				version = string.Format("{0}.{1}.0", version2.Major, version2.Minor);
			}
			else
			{
				if (version2.Major == -1)
				{
					throw new ArgumentException("The version string is not valid.", "version");
				}
				version = string.Format("{0}.0.0", version2.Major);
			}
			if (systemInfo != null)
			{
				systemInfo = Configuration.CorrectSystemInfo(systemInfo);
			}
			Configuration.UserAgentInfo userAgentInfo = new Configuration.UserAgentInfo(applicationName, version, systemInfo);
			// Example: "My Game!", "1.2" and "Windows 10 (10.0.19041) 64bit" give "MyGame/1.2.0
			// (Windows NT 10.0; Win64; x64) BackendAPINET/0.45.0".
			return string.Format("{0} {1}", userAgentInfo, Configuration.BackendUserAgentInfo);
		}

		private const string BackendName = "BackendAPINET";

		private static readonly string[] DefaultAcceptLanguages = new string[]
		{
			"en"
		};

		private static readonly Version[] AndroidAPIVersions = new Version[]
		{
			new Version(1, 0),
			new Version(1, 1),
			new Version(1, 5),
			new Version(1, 6),
			new Version(2, 0),
			new Version(2, 0, 1),
			new Version(2, 1),
			new Version(2, 2),
			new Version(2, 3),
			new Version(2, 3, 3),
			new Version(3, 0),
			new Version(3, 1),
			new Version(3, 2),
			new Version(4, 0),
			new Version(4, 0, 3),
			new Version(4, 1),
			new Version(4, 2),
			new Version(4, 3),
			new Version(4, 4),
			new Version(4, 4),
			new Version(5, 0),
			new Version(5, 1),
			new Version(6, 0)
		};

		private static string userAgent = null;

		private static string[] acceptLanguages = Configuration.DefaultAcceptLanguages;

		/// <summary>
		/// Static initializers run in textual order, so this line must stay below
		/// DefaultAcceptLanguages and acceptLanguages; placed above them, it would read null and
		/// throw while the type initializes.
		/// </summary>
		private static string acceptedLanguagesStr = Configuration.GetAcceptedLanguagesString(Configuration.acceptLanguages);

		private static int requestTimeout = 10000;

		private static bool preferSyncRequests = false;

		private static APIEndpoints apiEndpoints = new APIEndpoints();

		private static int maxConcurrentRequests = 12;

		private static bool invokeCallbacksOnMainThread = false;

		private struct UserAgentInfo
		{
			public UserAgentInfo(string name, string version, string extraInfo)
			{
				this.name = name;
				this.version = version;
				this.extraInfo = extraInfo;
			}

			/// <summary>
			/// Omits the parentheses when extraInfo is null or empty, giving "name/version" rather
			/// than "name/version ()".
			/// </summary>
			public override string ToString()
			{
				if (string.IsNullOrEmpty(this.extraInfo))
				{
					return string.Format("{0}/{1}", this.name, this.version);
				}
				return string.Format("{0}/{1} ({2})", this.name, this.version, this.extraInfo);
			}

			public string name;

			public string version;

			public string extraInfo;
		}
	}
}
