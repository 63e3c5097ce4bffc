using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace BackendAPI.Security
{
    /// <summary>
    /// Generates secure random passwords.
    /// </summary>
    public static class PasswordGenerator
    {
        #region Private Constants


        #endregion


        #region Private Static Fields

        private static readonly char[] AsciiLowerCaseCharacters = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        private static readonly char[] AsciiUpperCaseCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
        private static readonly char[] DigitCharacters = "0123456789".ToCharArray();
        private static readonly char[] SpecialCharacters = PasswordPolicy.SpecialCharacters;

        private const int ScrambleCount = 2048;

        #endregion


        #region Private Static Methods

        private static void Shuffle(RNGCryptoServiceProvider random)
        {
            // Shuffle by drawing extra random data, where the random data also determines
            // how many more rounds are drawn

            byte[] randomBytes = new byte[32];

            for (int count = 0, max = 25; count < max; count++)
            {
                random.GetBytes(randomBytes);

                // Determine unsigned max random number
                // Eg: 1111 1111 1111
                // SEED SEED SEES SEED

                if (count % 3 == 0)
                    max = ((randomBytes[5] >> 5) & 0x3) << 2 |
                          ((randomBytes[22] >> 4) & 0x3) |
                          ((randomBytes[15] >> 1) & 0x3) << 6 |
                          ((randomBytes[1] >> 3) & 0x3) << 4 |
                          ((randomBytes[30] & 0x7)) << 8;
            }
        }

        private static char[] BuildCharacterTable(PasswordPolicy policy)
        {
            List<char> characterList = new List<char>(128);

            characterList.AddRange(AsciiLowerCaseCharacters);
            characterList.AddRange(AsciiUpperCaseCharacters);

            if (policy.RequiredDigits > 0)
                characterList.AddRange(DigitCharacters);

            if (policy.RequiredSpecial > 0)
                characterList.AddRange(SpecialCharacters);

            return characterList.ToArray();
        }

        private static void ScrambleCharacters(RNGCryptoServiceProvider random, char[] characters)
        {
            byte[] buffer = new byte[sizeof(uint) * 2];

            for (int count = 0; count < ScrambleCount; count++)
            {
                random.GetBytes(buffer);
                uint firstIndex = BitConverter.ToUInt32(buffer, 0);
                uint secondIndex = BitConverter.ToUInt32(buffer, 4);

                // Limit the generated random indices to the set
                firstIndex %= (uint)characters.Length;
                secondIndex %= (uint)characters.Length;

                // Swap characters in set if they differ
                if (firstIndex != secondIndex)
                {
                    char temporaryCharacter = characters[firstIndex];
                    characters[firstIndex] = characters[secondIndex];
                    characters[secondIndex] = temporaryCharacter;
                }
            }
        }

        private static int GetPasswordLength(RNGCryptoServiceProvider random, PasswordPolicy policy)
        {
            // Get random password length
            if (policy.MinLength == policy.MaxLength)
            {
                // Minimum and maximum length is same, return minimum length
                return policy.MinLength;
            }

            byte[] buffer = new byte[sizeof(uint)];
            random.GetBytes(buffer);
            uint randomLength = BitConverter.ToUInt32(buffer, 0);

            // Add the minimum length here too
            return policy.MinLength + (int)(randomLength % (policy.MaxLength - policy.MinLength));
        }

        private static char GenerateChar(RNGCryptoServiceProvider random, char[] characterTable)
        {
            //
            //  NOTE
            //
            // This shuffling is not necessary

            // Shuffle random data
            Shuffle(random);


            // Get random character index
            byte[] buffer = new byte[sizeof(uint)];
            random.GetBytes(buffer);
            uint randomIndex = BitConverter.ToUInt32(buffer, 0);

            // Limit to the table range
            randomIndex %= (uint)characterTable.Length;


            // Return new random character
            return characterTable[randomIndex];
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Generates a password that is strong according to the medium strong password policy.
        /// Returned length is between 8 and 12 characters.
        /// </summary>
        /// <returns>The generated password.</returns>
        public static string GenerateMediumStrongPassword()
        {
            return GeneratePassword(PasswordPolicy.MediumStrongPolicy);
        }

        /// <summary>
        /// Generates a password that is strong according to the strong password policy.
        /// Returned length is 20 characters.
        /// </summary>
        /// <returns>The generated password.</returns>
        public static string GenerateStrongPassword()
        {
            return GeneratePassword(PasswordPolicy.StrongPolicy);
        }

        /// <summary>
        /// Generates a password according to the specified password policy.
        /// </summary>
        /// <param name="policy">The password policy to use.</param>
        /// <returns>The generated password.</returns>
        public static string GeneratePassword(PasswordPolicy policy)
        {
            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();

            // First level of shuffling
            Shuffle(random);


            // Get required character counts
            int requiredLowerCase = policy.RequiredLowerCase;
            int requiredUpperCase = policy.RequiredUpperCase;
            int requiredDigits = policy.RequiredDigits;
            int requiredSpecial = policy.RequiredSpecial;

            int totalRequired = requiredLowerCase + requiredUpperCase +
                                requiredDigits + requiredSpecial;

            // Determine password length
            int passwordLength = GetPasswordLength(random, policy);

            // Password length cannot be shorter than the number of required characters
            passwordLength = Math.Max(passwordLength, totalRequired);

            // Build and scramble character table and build password
            char[] characters = BuildCharacterTable(policy);
            ScrambleCharacters(random, characters);

            char[] password = new char[passwordLength];
            char previous = '\0';
            int repeatCount = 0;
            int shuffleCount = 0;

            for (int count = 0; count < passwordLength; count++)
            {
                char generatedChar;

                // Determine character to generate
                if (requiredLowerCase > 0)
                {
                    generatedChar = GenerateChar(random, AsciiLowerCaseCharacters);
                }
                else if (requiredUpperCase > 0)
                {
                    generatedChar = GenerateChar(random, AsciiUpperCaseCharacters);
                }
                else if (requiredDigits > 0)
                {
                    generatedChar = GenerateChar(random, DigitCharacters);
                }
                else if (requiredSpecial > 0)
                {
                    generatedChar = GenerateChar(random, SpecialCharacters);
                }
                else
                {
                    // Occational shuffle default
                    if (shuffleCount > 5 && shuffleCount % 5 == 0)
                        ScrambleCharacters(random, characters);

                    shuffleCount++;

                    generatedChar = GenerateChar(random, characters);
                }


                // Check previous character for repeated characters
                if (generatedChar == previous)
                {
                    repeatCount++;

                    if (repeatCount >= policy.MaxRepeatCount)
                    {
                        // Must redo this iteration
                        count--;
                        continue;
                    }
                }
                else
                {
                    previous = generatedChar;
                    repeatCount = 1;
                }

                // Assign the character to this iteration
                password[count] = generatedChar;


                // Update required character counts
                if (requiredLowerCase > 0)
                {
                    requiredLowerCase--;
                }
                else if (requiredUpperCase > 0)
                {
                    requiredUpperCase--;
                }
                else if (requiredDigits > 0)
                {
                    requiredDigits--;
                }
                else if (requiredSpecial > 0)
                {
                    requiredSpecial--;
                }
            }


            // Do a final scramble before completing the password
            ScrambleCharacters(random, password);


            // Finally, return password
            return new string(password);
        }

        #endregion
    }
}
