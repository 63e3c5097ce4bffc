using System;
using Utils;

namespace BackendAPI.Security
{
	/// <summary>
	/// Describes the password policy for the server. The server can use the password policy
	/// to verify and evaluate if a password is valid.
	/// </summary>
	[Serializable]
	public sealed class PasswordPolicy
	{
		#region Internal Static Fields

		internal static readonly char[] SpecialCharacters =
			new char[] { '!', '?', ',', '.', ';', ':', '(', ')', '[', ']', '{', '}', '%',
			'#', '@', '&', '/', '\\', '=', '-', '+', '*', '$', '~', '|' };

		internal static readonly PasswordPolicy MediumStrongPolicy = new PasswordPolicy()
		{
			minLength = 8,
			maxLength = 12,
			requiredLowerCase = 1,
			requiredUpperCase = 1,
			requiredDigits = 1,
			requiredSpecial = 0,
			maxRepeatCount = 2,
			allowWhitespace = false
		};

		internal static readonly PasswordPolicy StrongPolicy = new PasswordPolicy()
		{
			minLength = 20,
			maxLength = 20,
			requiredLowerCase = 3,
			requiredUpperCase = 3,
			requiredDigits = 3,
			requiredSpecial = 3,
			maxRepeatCount = 2,
			allowWhitespace = false
		};

		private static PasswordPolicy activePolicy = new PasswordPolicy();

		#endregion


		#region Private Constants

		// The specified password is not valid because 'error' parameter, where [X] = 'errorValue'
		private const string TooShortError = "PASSWORD_TOO_SHORT";
		private const string TooLongError = "PASSWORD_TOO_LONG";
		private const string InvalidCharactersError = "PASSWORD_INVALID_CHARACTERS";
		private const string RepeatedCharactersError = "PASSWORD_REPEATED_CHARACTERS";
		private const string HasWhitespaceError = "PASSWORD_HAS_WHITESPACE";
		private const string RequireLowerCaseError = "PASSWORD_REQ_LOWERCASE"; // [count]
		private const string RequireUpperCaseError = "PASSWORD_REQ_UPPERCASE"; // [count]
		private const string RequireDigitsError = "PASSWORD_REQ_DIGITS"; // [count]
		private const string RequireSpecialsError = "PASSWORD_REQ_SPECIALS"; // [count]
		private const string SimilarError = "PASSWORD_SIMILAR";

		#endregion


		#region Private Instance Fields

		private int minLength = 6;
		private int maxLength = 100;
		private int requiredLowerCase = 0;
		private int requiredUpperCase = 0;
		private int requiredDigits = 0;
		private int requiredSpecial = 0;
		private int maxRepeatCount = 3;
		private bool allowWhitespace = false;
		private float similarMaximum = 0.8f;

		#endregion


		#region Public Instance Properties

		/// <summary>
		/// Gets the password minimum length.
		/// </summary>
		/// <value>The password minimum length.</value>
		public int MinLength
		{
			get { return minLength; }
		}

		/// <summary>
		/// Gets the password maximum length.
		/// </summary>
		/// <value>The password maximum length.</value>
		public int MaxLength
		{
			get { return maxLength; }
		}

		/// <summary>
		/// Gets the required lower case count.
		/// </summary>
		/// <value>The required lower case count.</value>
		public int RequiredLowerCase
		{
			get { return requiredLowerCase; }
		}

		/// <summary>
		/// Gets the required upper case count.
		/// </summary>
		/// <value>The required upper case count.</value>
		public int RequiredUpperCase
		{
			get { return requiredUpperCase; }
		}

		/// <summary>
		/// Gets the required digit count.
		/// </summary>
		/// <value>The required digit count.</value>
		public int RequiredDigits
		{
			get { return requiredDigits; }
		}

		/// <summary>
		/// Gets the required special character count.
		/// </summary>
		/// <value>The required special character count.</value>
		public int RequiredSpecial
		{
			get { return requiredSpecial; }
		}

		/// <summary>
		/// Gets the maximum number of repeated characters allowed.
		/// </summary>
		/// <value>The maximum number of repeated characters.</value>
		public int MaxRepeatCount
		{
			get { return maxRepeatCount; }
		}


		/// <summary>
		/// Gets or sets the active password policy.
		/// </summary>
		/// <value>The active password policy.</value>
		public static PasswordPolicy ActivePolicy
		{
			get { return activePolicy; }
			set { activePolicy = value; }
		}

		#endregion


		#region Private Instance Constructors

		private PasswordPolicy()
		{
		}


		#endregion


		#region Public Instance Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordPolicy"/> class.
		/// </summary>
		/// <param name="minLength">The minimum password length.</param>
		/// <param name="maxLength">The maximum password length.</param>
		/// <param name="requiredLowerCase">The required count of lower case characters.</param>
		/// <param name="requiredUpperCase">The required count of upper case characters.</param>
		/// <param name="requiredDigits">The required count of digits.</param>
		/// <param name="requiredSpecial">The required count of special characters.</param>
		/// <param name="maxRepeatCount">The maximum number of repeated characters allowed.</param>
		/// <param name="allowWhitespace">A value indicating whether to allow whitespace.</param>
		/// <param name="similarMaximum">
		/// The maximum similarity score allowed between a password and user information (0.0-1.0).
		/// </param>
		public PasswordPolicy(int minLength, int maxLength,
              int requiredLowerCase, int requiredUpperCase,
              int requiredDigits, int requiredSpecial, int maxRepeatCount,
              bool allowWhitespace, float similarMaximum)
		{
			this.minLength = minLength;
			this.maxLength = maxLength;
			this.requiredLowerCase = requiredLowerCase;
			this.requiredUpperCase = requiredUpperCase;
			this.requiredDigits = requiredDigits;
			this.requiredSpecial = requiredSpecial;
			this.maxRepeatCount = maxRepeatCount;
			this.allowWhitespace = allowWhitespace;
			this.similarMaximum = similarMaximum;
		}


		#endregion


		#region Private Static Methods

		private static bool IsSpecialCharacter(char character)
		{
			for (int count = 0; count < SpecialCharacters.Length; count++)
			{
				if (SpecialCharacters[count] == character)
					return true;
			}

			return false;
		}

		private static int ComputeLevenshteinDistance(string first, string second)
		{
			/*
			 * Implementation of Levenshtein distance in two-dimensional array
			 */

			int n = first.Length;
			int m = second.Length;

			if (n == 0)
				return m;

			if (m == 0)
				return n;

			int[,] d = new int[n + 1, m + 1];

			for (int i = 0; i <= n; d[i, 0] = i++)
				continue;

			for (int j = 0; j <= m; d[0, j] = j++)
				continue;

			for (int i = 1; i <= n; i++)
			{
				for (int j = 1; j <= m; j++)
				{
					// If characters are the same, don't change anything
					int cost = (second[j - 1] == first[i - 1]) ? 0 : 1;

					d[i, j] = Math.Min(
						Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
						d[i - 1, j - 1] + cost);
				}
			}

			return d[n, m];
		}

		private static float ComputeSimilarity(string first, string second)
		{
			int dis = ComputeLevenshteinDistance(first, second);

			float maxLen = (float)Math.Max(first.Length, second.Length);

			// Convert dis to a percentage (where 1.0 = 100%)
			return 1.0f - (((float)dis) / maxLen);
		}

		#endregion


		#region Public Instance Methods

		/// <summary>
		/// Verifies whether the specified password matches the policy.
		/// </summary>
		/// <param name="password">
		/// The password to match with this policy.
		/// </param>
		/// <param name="error">
		/// The error that is output to help the user compose a new password.
		/// </param>
		/// <param name="errorValue">
		/// The error associated value or <c>null</c>.
		/// </param>
		/// <returns>
		/// <c>true</c> if the password is valid; or <c>false</c> if the specified
		/// password doesn't match this policy.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="password"/> is <c>null</c>.
		/// </exception>
		public bool MatchPassword(string password, out string error, out long? errorValue)
		{
			if (password == null)
				throw new ArgumentNullException("password");

			// Check minimum length
			if (password.Length < minLength)
			{
				error = TooShortError;
				errorValue = minLength;
				return false;
			}

			// Check maximum length
			if (password.Length > maxLength)
			{
				error = TooLongError;
				errorValue = maxLength;
				return false;
			}

			int lowerCount = 0, upperCount = 0, digitCount = 0,
				specialCount = 0, repeatCount = 0;

			char previousChar = '\0';

			for (int count = 0; count < password.Length; count++)
			{
				char currentChar = password[count];

				// Check the validity of the current character
				if (char.IsControl(currentChar))
				{
					// Character may not be a control character
					error = InvalidCharactersError;
					errorValue = null;
					return false;
				}
				else if (!allowWhitespace && char.IsWhiteSpace(currentChar))
				{
					// Character may not be a whitespace if it is not allowed
					error = HasWhitespaceError;
					errorValue = null;
					return false;
				}

				// Count special and normal characters
				if (char.IsDigit(currentChar))
					digitCount++;
				else if (IsSpecialCharacter(currentChar))
					specialCount++;
				else if (currentChar >= 'a' && currentChar <= 'z')
					lowerCount++;
				else if (currentChar >= 'A' && currentChar <= 'Z')
					upperCount++;


				// Check for repeating characters
				if (currentChar == previousChar)
				{
					repeatCount++;

					if (repeatCount > maxRepeatCount)
					{
						error = RepeatedCharactersError;
						errorValue = maxRepeatCount;
						return false;
					}
				}
				else
				{
					repeatCount = 1;
				}


				// Update previous character
				previousChar = currentChar;
			}


			// Check for the required number of lower case characters
			if (lowerCount < requiredLowerCase)
			{
				error = RequireLowerCaseError;
				errorValue = requiredLowerCase;
				return false;
			}


			// Check for the required number of upper case characters
			if (upperCount < requiredUpperCase)
			{
				error = RequireUpperCaseError;
				errorValue = requiredUpperCase;
				return false;
			}


			// Check for the required number of digit characters
			if (digitCount < requiredDigits)
			{
				error = RequireDigitsError;
				errorValue = requiredDigits;
				return false;
			}


			// Check for the required number of special characters
			if (specialCount < requiredSpecial)
			{
				error = RequireSpecialsError;
				errorValue = requiredSpecial;
				return false;
			}


			// Everything is fine
			error = null;
			errorValue = null;
			return true;
		}

		/// <summary>
		/// Verifies whether the specified password matches the policy, and that the password
		/// is not too similar with specified user information.
		/// </summary>
		/// <param name="password">
		/// The password to match with this policy.
		/// </param>
		/// <param name="userInfo">
		/// The user information (name, email, ...) to verify similarity against.
		/// </param>
		/// <param name="error">
		/// The error that is output to help the user compose a new password.
		/// </param>
		/// <param name="errorValue">
		/// The error associated value or <c>null</c>.
		/// </param>
		/// <returns>
		/// <c>true</c> if the password is valid; or <c>false</c> if the specified
		/// password doesn't match this policy.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="password"/> is <c>null</c>.
		/// </exception>
		public bool MatchPasswordWithUserInfo(string password, string userInfo,
			out string error, out long? errorValue)
		{
			if (!MatchPassword(password, out error, out errorValue))
				return false;


			// 
			// Compute similarity
			//
			if (AreTooSimilar(userInfo, password))
			{
				// Important user information is too similar
				error = SimilarError;
				errorValue = null;

				return false;
			}


			// Everything is fine
			return true;
		}

		/// <summary>
		/// Determines whether the two specified string values are too similar.
		/// </summary>
		/// <param name="userInfo">The user information.</param>
		/// <param name="password">The password.</param>
		/// <returns>
		/// <c>true</c> if the strings are too similar; 
		/// otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="userInfo"/> is <c>null</c>. -or-
		/// <paramref name="password"/> is <c>null</c>.
		/// </exception>
		public bool AreTooSimilar(string userInfo, string password)
		{
			if (userInfo == null)
				throw new ArgumentNullException("userInfo");

			if (password == null)
				throw new ArgumentNullException("password");


			// Convert to lower invariant -- Critical for comparison
			userInfo = userInfo.ToLowerInvariant();
			password = password.ToLowerInvariant();

			// Compare full strings
			float maxSimilarity = ComputeSimilarity(userInfo, password);

			// Split strings to compare
			string[] userInfoStrings =
				userInfo.Split(SpecialCharacters, StringSplitOptions.RemoveEmptyEntries);

			string[] passwordStrings =
				password.Split(SpecialCharacters, StringSplitOptions.RemoveEmptyEntries);

			// Compare sub strings
			for (int userIndex = 0; userIndex < userInfoStrings.Length; userIndex++)
			{
				for (int passwordIndex = 0; passwordIndex < passwordStrings.Length; passwordIndex++)
				{
					float similarity = ComputeSimilarity(
						userInfoStrings[userIndex], passwordStrings[passwordIndex]);

					maxSimilarity = Math.Max(maxSimilarity, similarity);
				}
			}


			// Check for too much similarity
			if (maxSimilarity >= similarMaximum)
			{
				return true;
			}


			// Check to see if password contains sub strings
			for (int count = 0; count < userInfoStrings.Length; count++)
			{
				// Only containment check strings whose length is more than 3
				if (userInfoStrings[count].Length > 3 &&
					password.Contains(userInfoStrings[count]))
				{
					return true;
				}
			}


			// Nothing found
			return false;
		}

		#endregion
	}
}
