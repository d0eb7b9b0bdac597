/*
 * Holds lines of text in which embedded fields are written as meta tokens: a META_START character,
 * a tag such as "&color=" with its data, then META_END. Static helpers test whether a token is
 * meta or carries a given tag, and they split a token into its tag and data. ParseElements breaks
 * a line into display elements and keeps each meta token whole. Serialized arrays of objects,
 * curves, colors, toggles and percentages are stored alongside the lines, and the nested types
 * carry display layout and serializer state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using UnityEngine;

[Serializable]
//! Stores text with embedded fields and text colors
public class TextWithFields
{
    [SerializeField]
    private float displayedLinesCount;

    [Serializable]
    public class CurveContainer
    {
        [SerializeField]
        public AnimationCurve curve;
        public CurveContainer(AnimationCurve curve = null)
        {
            // A null argument becomes an empty curve, so curve is never null after construction.
            this.curve = curve != null ? curve : new AnimationCurve();
        }
    }

    public const string TAG_FOLD =              "#fold=";
    public const string TAG_OBJECT =            "&object=";
    public const string TAG_CURVE =             "&curve=";
    public const string TAG_COLOR =             "&color=";
    public const string TAG_TOGGLE =            "&toggle=";
    public const string TAG_PERCENTAGE =        "&percentage=";

    [SerializeField]
    public string[] lines;

    [SerializeField]
    int caret_L;

    [SerializeField]
    int caret_E;

    [SerializeField]
    public UnityEngine.Object[] objects;

    [SerializeField]
    public CurveContainer[] curves;

    [SerializeField]
    public Color[] colors;

    [SerializeField]
    public bool[] toggles;

    [SerializeField]
    public float[] percentages;

    public const char META_START = '\u0003';
    public const char META_END = '\u0002';

    public static bool IsMeta(string text)
    {
        // Expects a non-empty string, since it reads the first and last characters without
        // checking the length.
        return text[0] == META_START && text[text.Length - 1] == META_END;
    }

    public static string MakeMeta(string text)
    {
        return META_START + text + META_END;
    }

    public static bool IsTag(string text, string tag)
    {
        if (text[0] != META_START || text[text.Length - 1] != META_END)
        {
            return false;
        }
        // Compares the tag against the text from index 1 using ordinal comparison, so a token made
        // of META_START, "&color=2" and META_END matches TAG_COLOR.
        return String.Compare(text, 1, tag, 0, tag.Length, StringComparison.Ordinal) == 0;
    }

    // returns null if no '=' follows the first character
    // #fold=BodyB:0
    public static string TagAndData(ref string s)
    {
        // Expects a complete meta token: for META_START + "#fold=BodyB:0" + META_END (length 15)
        // the '=' is at index 6, so the tag is "#fold=", including the '=' as in the TAG_
        // constants, and s becomes "BodyB:0" with the end marker dropped.
        int indexOfEqual = s.IndexOf('=', 1);
        if (indexOfEqual == -1)
        {
            return null;
        }
        string tag = s.Substring(1, indexOfEqual);
        s = s.Substring(indexOfEqual + 1, s.Length - 1 - (indexOfEqual + 1));
        return tag;
    }

    public static string GetMetaData(string s)
    {
        int indexOfEqual = s.IndexOf('=', 1);
        if (indexOfEqual == -1)
        {
            return null;
        }
        // Extracts the data the same way TagAndData does, but leaves the argument unchanged.
        return s.Substring(indexOfEqual + 1, s.Length - 1 - (indexOfEqual + 1));
    }

    public struct DisplayElement
    {
        public GUIStyle guiStyle;
        public string text;
        public Rect rect;

        public Rect rectL
        {
            get
            {
                // Keeps the element's horizontal extent but takes the vertical extent from yMinL
                // and yMaxL.
                return Rect.MinMaxRect(rect.xMin, yMinL, rect.xMax, yMaxL);
            }
        }

        public object state;

        public int yMinL, yMaxL;

        public override string ToString()
        {
            return text;
        }

        public bool IsMeta
        {
            get
            {
                return text[0] == META_START && text[text.Length - 1] == META_END;
            }
        }
    }

    public class DisplayLine
    {
        public List<DisplayElement> elements;
        public Rect rect;

        public GUIStyle zero_style;
        public object zero_state;

        public bool can_fold;
        public int fold_level;
        public int fold_count;

        public bool is_folded
        {
            get
            {
                // Heights that truncate to zero or below count as folded, so a height of 0.5 is
                // folded while 1 is not.
                return (int)rect.height <= 0;
            }
        }

        public int iL, iE;
        public int indentation;

        public string indentation_text
        {
            get
            {
                StringBuilder ret = new StringBuilder();
                // Joins the texts of the first indentation elements, so indentation must not
                // exceed elements.Count.
                for (int i = 0; i < indentation; i++)
                {
                    ret.Append(elements[i].text);
                }
                return ret.ToString();
            }
        }

        public bool isAllWhitespace;
    }

    public class SerializerState
    {
        public SerializerState()
        {
            styles = new Dictionary<object, GUIStyle>();
        }

        public DisplayLine dLine;

        public string line;

        public GUIStyle base_style;
        public Dictionary<object, GUIStyle> styles;
        public object state;

        public int iL0, iE0;
        public int iL1, iE1;

        public IList<string> lines;
        public IList<DisplayLine> dLines;

        public bool for_clipboard;
        public string newline;
        public string result;
    };

    public static IEnumerable<string> ParseElements(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            yield break;
        }
        // Walks text elements rather than chars, so a base character with its combining marks, or
        // a surrogate pair, comes out as one element.
        var currentIndexes = StringInfo.ParseCombiningCharacters(line);
        var count = currentIndexes.Length;
        var countMinus = count - 1;
        for (var i = 0; i < count; i++)
        {
            var currentStart = currentIndexes[i];
            var currentEnd = i != countMinus ? currentIndexes[i + 1] : line.Length;
            var currentChar = line[currentStart];
            // A meta token extends to the last META_END before the next META_START or the end of
            // the line; "ab" + META_START + "x=1" + META_END + "c" yields "a", "b", the whole
            // token, then "c".
            if (currentChar == META_START)
            {
                var multiCharLen = currentEnd - currentStart;
                var j = i + 1;
                for (; j < count; j++)
                {
                    var currentJStart = currentIndexes[j];
                    var currentJEnd = j != countMinus ? currentIndexes[j + 1] : line.Length;
                    var currentJChar = line[currentJStart];
                    if (currentJChar == META_END)
                    {
                        multiCharLen = currentJEnd - currentStart;
                        // Moving i to the end marker makes the outer loop resume after the token;
                        // a later META_END before another META_START extends the token further.
                        i = j;
                    }
                    else if (currentJChar == META_START)
                    {
                        break;
                    }
                }
                // If no META_END follows, only the META_START element itself is returned, and the
                // characters after it come out one by one.
                yield return line.Substring(currentStart, multiCharLen);
            }
            else
            {
                yield return line.Substring(currentStart, currentEnd - currentStart);
            }
        }
    }
}
