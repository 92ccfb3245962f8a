/*
 * Input validators that accept only digits. The digit validator appends each digit to the end of
 * the text. The phone validator builds the text into the form (000) 000-0000, adding brackets, the
 * space and the dash by itself as the length grows. Each returns the character it accepted, or
 * char 0 to reject it.
 */
using UnityEngine;
using System;

namespace TMPro
{
    // Simple digit validator.
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function.
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Any character outside '0' to '9' is rejected.
            if (ch >= '0' && ch <= '9')
            {
                // The digit is always appended to the end and pos advanced by one. The caret
                // position passed in is not used to place it.
                text = text + ch;
                
                pos += 1;

                return ch;
            }

            // The null character is returned to reject the input.
            return (char)0;
        }
    }

    // Simple phone number validator.
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function.
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            //If character is not a digit then bail
            if (ch < '0' || ch > '9') return (char)0;
            
            //Get the current length of text.
            int length = text.Length;
            
            // Iterate over each of the insertion points to find where to insert the new character.
            for (int i = 0; i < length + 1; i++)
            {
                // Phone Number Format (000) 000-0000
                switch (i)
                {
                    // Every iteration sets pos, but text changes only where i equals the current
                    // length. The result is the one case matching the text length. For example,
                    // empty text and '5' give "(5" with pos 2.
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text = text + ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text = text + ch;
                        pos = 3;
                        break;
                    case 3:
                        // A third digit also closes the area code: "(55" plus '5' becomes "(555) "
                        // with pos 6.
                        if (i == length)
                            text = text + ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // Covers text left as "(555" with nothing after it: the ") " is added
                        // before the new digit, giving "(555) 5" with pos 7.
                        if (i == length)
                            text = text + ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text = text + " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text = text + ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text = text + ch;
                        pos = 8;
                        break;
                    case 8:
                        // The dash is added right after the sixth digit, so "(555) 12" plus '3'
                        // becomes "(555) 123-" with pos 10.
                        if (i == length)
                            text = text + ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length)
                            text = text + "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text = text + ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text = text + ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text = text + ch;
                        pos = 13;
                        break;
                    // The last digit completes the 14-character "(555) 123-4567". With 14 or more
                    // characters no case changes the text, and pos ends at 14.
                    case 13:
                        if (i == length)
                            text = text + ch;
                        pos = 14;
                        break;
                }
            }

            // The digit is returned in every case that gets this far.
            return ch;
        }
    }
}
