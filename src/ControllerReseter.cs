/*
 * Stores a transform's local position, rotation and scale as text and applies that text back, so
 * it can serve as an animation event's string parameter. MakeParameters writes
 * "name:p=x,y,z;r=x,y,z,w;s=x,y,z;" with only the parts requested, and ParseParameters reads that
 * form back. ResetController applies only the parts that were present. FindResetEvent picks, from
 * a list of animation events, the one at time zero that calls ResetController for a given
 * transform's name. Both directions use the invariant culture, so the decimal separator is the
 * same in every locale.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;

public class ControllerReseter : MonoBehaviour {

    /// <summary>
    /// The target is the parent of this component's transform, not the transform itself; a root
    /// object has no parent, and the static overload then returns without changes.
    /// </summary>
    public void ResetController (string parameters) {
        ResetController(parameters, this.transform.parent);
    }

    public static void ResetController (string parameters, Transform controller) {
        if (controller == null)
        {
            return;
        }
        bool p_apply = false;
        Vector3 p = Vector3.zero;
        bool r_apply = false;
        Quaternion r = Quaternion.identity;
        bool s_apply = false;
        Vector3 s = Vector3.one;

        // Parsing finishes before any assignment below, so input that makes it throw leaves the
        // transform untouched.
        ParseParameters(parameters, controller,
                        out p_apply, out p,
                        out r_apply, out r,
                        out s_apply, out s);

        if (p_apply)
        {
            controller.localPosition = p;
        }
        if (r_apply)
        {
            controller.localRotation = r;
        }
        if (s_apply)
        {
            controller.localScale = s;
        }
    }

    public static void ParseParameters (string parameters, Transform controller,
        out bool p_apply, out Vector3 p,
        out bool r_apply, out Quaternion r,
        out bool s_apply, out Vector3 s)
    {
        p_apply = false;
        p = Vector3.zero;
        r_apply = false;
        r = Quaternion.identity;
        s_apply = false;
        s = Vector3.one;
        if (controller == null)
        {
            return;
        }

        // The string must begin with the exact transform name plus a colon; for a transform named
        // Arm, "Arm:p=1,2,3;" passes, while "arm:" or another name returns with every apply flag
        // false.
        string controller_name = controller.name + ":";
        if ( ! parameters.StartsWith(controller_name))
        {
            return;
        }
        parameters = parameters.Substring(controller_name.Length);
        // The trailing semicolon yields an empty last piece, which has no '=' and is skipped;
        // unknown keys are ignored and a repeated key overwrites the earlier values.
        string[] param_values = parameters.Split(';');
        foreach (var pair in param_values)
        {
            int equalSignIndex = pair.IndexOf('=');
            if (equalSignIndex == -1)
            {
                continue;
            }
            var param = pair.Substring(0, equalSignIndex).Trim();
            string[] values = pair.Substring(equalSignIndex + 1).Split(',');
            switch (param)
            {
            case "p":
                p_apply = true;
                // Fewer than three comma-separated values, or a value float.Parse cannot read,
                // throws out of this method.
                p.x = float.Parse(values[0].Trim(), CultureInfo.InvariantCulture);
                p.y = float.Parse(values[1].Trim(), CultureInfo.InvariantCulture);
                p.z = float.Parse(values[2].Trim(), CultureInfo.InvariantCulture);
                break;
            case "r":
                r_apply = true;
                // Quaternion components are taken as written, in x, y, z, w order, with no
                // normalization here.
                r.x = float.Parse(values[0].Trim(), CultureInfo.InvariantCulture);
                r.y = float.Parse(values[1].Trim(), CultureInfo.InvariantCulture);
                r.z = float.Parse(values[2].Trim(), CultureInfo.InvariantCulture);
                r.w = float.Parse(values[3].Trim(), CultureInfo.InvariantCulture);
                break;
            case "s":
                s_apply = true;
                s.x = float.Parse(values[0].Trim(), CultureInfo.InvariantCulture);
                s.y = float.Parse(values[1].Trim(), CultureInfo.InvariantCulture);
                s.z = float.Parse(values[2].Trim(), CultureInfo.InvariantCulture);
                break;
            }
        }
    }

    public static AnimationEvent FindResetEvent (IEnumerable<AnimationEvent> events, Transform controller) {
        if (controller == null)
        {
            return null;
        }
        var controller_name = controller.name + ":";
        foreach (var evt in events)
        {
            // Only events placed exactly at time zero count, and the name prefix test keeps one
            // transform's event from matching another's.
            if (evt.time != 0)
            {
                continue;
            }

            if (evt.functionName != "ResetController")
            {
                continue;
            }

            if ( ! evt.stringParameter.StartsWith(controller_name))
            {
                continue;
            }
            return evt;
        }
        return null;
    }

    public static string MakeParameters(Transform controller, bool p_apply, bool r_apply, bool s_apply)
    {
        if (controller == null)
        {
            return string.Empty;
        }

        var controller_name = controller.name + ":";
        var lP = controller.localPosition;
        var pStr = string.Format(CultureInfo.InvariantCulture, "p={0},{1},{2}", lP.x, lP.y, lP.z);

        var lR = controller.localRotation;
        var rStr = string.Format(CultureInfo.InvariantCulture, "r={0},{1},{2},{3}", lR.x, lR.y, lR.z, lR.w);

        var lS = controller.localScale;
        var sStr = string.Format(CultureInfo.InvariantCulture, "s={0},{1},{2}", lS.x, lS.y, lS.z);

        // Each chosen part ends with a semicolon, so position only for Arm at (1, 0.5, 0) gives
        // "Arm:p=1,0.5,0;"; with all flags false the result is just "Arm:".
        string ret = controller_name;
        if (p_apply)
        {
            ret += pStr + ";";
        }
        if (r_apply)
        {
            ret += rStr + ";";
        }
        if (s_apply)
        {
            ret += sStr + ";";
        }
        return ret;
    }
}
