/*
 * Replaces the input field's character validation so that UTF-16 surrogate characters are dropped,
 * meaning characters outside the Basic Multilingual Plane, such as many emoji, cannot be typed.
 */
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace CustomUI
{
    public class CustomInputField : InputField
    {
        private static readonly Regex WordRegex = new Regex(@"\p{Cs}");

        protected override void Awake()
        {
            base.Awake();
            onValidateInput = MyOnValidateInput;
        }

        private static char MyOnValidateInput(string text, int charIndex, char addedChar)
        {
            string val = $"{addedChar}";

            // Returning char 0 makes InputField skip the character.
            if (WordRegex.IsMatch(val))
            {
                return (char)0;
            }

            return addedChar;
        }
    }
}
