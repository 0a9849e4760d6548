using System;
using System.Linq;

using Cat.Desktop.SDK.Services.Interfaces;

namespace Cat.Desktop.SDK.Services
{
    public class TnvedCodeObfuscationService : ITnvedCodeObfuscationService
    {
        public string Obfuscate(string code)
        {
            if (code.Length == 0)
            {
                return code;
            }

            code = code.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            // TryParse fails for values above long.MaxValue, so any code of 20 or more digits
            // passes through unchanged.
            if (!long.TryParse(code, out _))
            {
                return code;
            }

            // TryParse accepts a leading sign such as "-5"; this check sends such input back
            // untouched.
            if (!code.All(char.IsDigit))
            {
                return code;
            }

            var vector = GetTransformationVector(code[0]);
            var result = new char[code.Length];
            result[0] = code[0];

            for (int i = 1; i < code.Length; i++)
            {
                // Example: "12345" selects the '1' vector; position 1 gives (2+9)%10=1, then
                // (3+6)%10=9, (4+8)%10=2 and (5+2)%10=7, so the result is "11927". vector[0] is
                // used only at positions 10, 20 and so on.
                var digit = (code[i] - '0' + vector[i % vector.Length]) % 10;
                result[i] = (char)('0' + digit);
            }

            return new string(result);
        }

        public string Deobfuscate(string code)
        {
            if (code.Length == 0)
            {
                return code;
            }

            code = code.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            if (!long.TryParse(code, out _))
            {
                return code;
            }

            if (!code.All(char.IsDigit))
            {
                return code;
            }

            var vector = GetTransformationVector(code[0]);
            var result = new char[code.Length];
            result[0] = code[0];

            for (int i = 1; i < code.Length; i++)
            {
                // Adding 10 keeps the value non-negative before the modulo. "11927" maps back as
                // (1-9+10)%10=2, (9-6+10)%10=3, (2-8+10)%10=4 and (7-2+10)%10=5, giving "12345".
                var digit = (code[i] - '0' - vector[i % vector.Length] + 10) % 10;
                result[i] = (char)('0' + digit);
            }

            return new string(result);
        }

        /// <summary>
        /// Every vector has ten entries, so the shift pattern repeats every ten digits of the code.
        /// </summary>
        private static int[] GetTransformationVector(char firstDigit)
        {
            return firstDigit switch
            {
                '0' => new int[] { 3, 1, 4, 1, 5, 9, 2, 6, 5, 3 },
                '1' => new int[] { 2, 9, 6, 8, 2, 8, 1, 4, 2, 8 },
                '2' => new int[] { 9, 2, 3, 1, 2, 1, 9, 5, 1, 1 },
                '3' => new int[] { 5, 4, 1, 6, 2, 6, 2, 3, 5, 2 },
                '4' => new int[] { 6, 6, 5, 4, 2, 4, 5, 6, 9, 3 },
                '5' => new int[] { 0, 3, 8, 3, 2, 5, 5, 9, 2, 7 },
                '6' => new int[] { 1, 2, 9, 8, 2, 2, 7, 1, 3, 9 },
                '7' => new int[] { 6, 9, 7, 7, 2, 2, 8, 7, 7, 2 },
                '8' => new int[] { 5, 8, 4, 3, 2, 9, 3, 9, 4, 3 },
                '9' => new int[] { 4, 1, 2, 2, 2, 1, 1, 3, 6, 7 },

                _ => throw new Exception("Vector not detected."),
            };
        }
    }
}
