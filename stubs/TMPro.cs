// Stand-in for the TextMeshPro UI package: the validator base class, the dropdown's value and the
// text component's text.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
