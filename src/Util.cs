/*
 * Static helpers shared across the game: logging and assertion wrappers over Unity's Debug that
 * add the current stack trace, destruction that tolerates null, layer and alpha changes applied to
 * a whole hierarchy, the global time scale, random and parsing helpers, and SHA-1 and Base64
 * encodings. Only a constant is kept here; the window and request helpers read
 * WindowManager.Instance and RequestManagerPlayer.Instance when they are called.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Utility functions
public static class Util
{
    /// Time scale of the battle while the speed-up button is on.
    public const float GamePlaySpeedUpScale = 2f;

    public static void Assert(bool condition)
    {
        Assert(condition, "Assert failed");
    }

    public static void Assert(bool condition, string message)
    {
        // A failed assertion only logs an error with the stack; execution goes on, so callers
        // still need their own check, as WindowManager.OpenWindow does after asserting.
        if (!condition)
        {
            Debug.LogError(message + "\n" + Environment.StackTrace);
        }
    }

    /// With debugOnly false the line is written in release builds too.
    public static void Log(string message, bool debugOnly = true)
    {
        if (!debugOnly || Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    public static void WarnIllegal()
    {
        Debug.LogWarning("Illegal call: " + Environment.StackTrace);
    }

    public static void WarnUnimplemented()
    {
        Debug.LogWarning("Unimplemented: " + Environment.StackTrace);
    }

    public static void Unimplemented()
    {
        Debug.LogError("Unimplemented: " + Environment.StackTrace);
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        // Unity's overloaded != also treats already-destroyed objects as null, so those are
        // skipped as well as real nulls.
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    public static void DestroyAllChildren(GameObject parent)
    {
        Transform t = parent.transform;
        // Children are visited from the last index to the first, which keeps every remaining index
        // valid whenever a child leaves the parent during the loop.
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Destroy(t.GetChild(i).gameObject);
        }
    }

    public static T Instantiate<T>(T original) where T : UnityEngine.Object
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public static void UpdateLayerInChildren(Component root, int layer)
    {
        // The true argument includes inactive objects, and the result also holds the root's own
        // Transform, so the root and hidden children change layer too.
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    public static void SetGfx2DMeshAlphaRec(GameObject root, float alpha)
    {
        // Inactive meshes are included as well, so hidden parts already have the alpha when they
        // are shown.
        foreach (Gfx2DMesh mesh in root.GetComponentsInChildren<Gfx2DMesh>(true))
        {
            mesh.SetAlpha(alpha);
        }
    }

    public static void DumpParentChain(GameObject obj, string label)
    {
        StringBuilder sb = new StringBuilder(label).Append(": ");
        for (Transform t = obj.transform; t != null; t = t.parent)
        {
            // Names run from the object up to the root, as in "Button <- Panel <- Canvas"; the
            // root, having no parent, gets no separator. Log's default keeps this out of release
            // builds.
            sb.Append(t.name).Append(t.parent != null ? " <- " : "");
        }
        Log(sb.ToString());
    }

    public static void SetGamePlaySpeedUp(bool speedUp)
    {
        // Time.timeScale is global, so everything driven by scaled time speeds up, not only the
        // battle; false restores the normal scale of 1.
        Time.timeScale = speedUp ? GamePlaySpeedUpScale : 1f;
    }

    /// Popups may show only while the window winId is the one on top.
    public static bool CanShowAnyPopUpInMenuWithWinId(string winId)
    {
        // False when no WindowManager is alive or no window is open; otherwise compares winId with
        // the id at index 0 of WindowManager's stack, the first window opened.
        return WindowManager.Instance != null && WindowManager.Instance.IsWindowIdFirst(winId);
    }

    /// A request that reaches no server and succeeds after one second.
    public static RequestBase GetStubRequestWait1Sec()
    {
        return new RequestDummy(RequestManagerPlayer.Instance, 1f);
    }

    public static bool IsConnectedToInternet()
    {
        // This only says whether a network path exists; it does not show that any server answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static bool IsSubClass(Type baseType, Type type)
    {
        // Unlike Type.IsSubclassOf alone, the type itself counts, so IsSubClass(typeof(A),
        // typeof(A)) is true; interfaces never match.
        return type == baseType || type.IsSubclassOf(baseType);
    }

    public static bool TrueForAny<T>(IEnumerable<T> items, Predicate<T> match)
    {
        foreach (T item in items)
        {
            // The loop stops at the first match; an empty sequence gives false.
            if (match(item))
            {
                return true;
            }
        }
        return false;
    }

    public static int CountAll<T>(IEnumerable<T> items, Predicate<T> match)
    {
        int count = 0;
        foreach (T item in items)
        {
            if (match(item))
            {
                count++;
            }
        }
        return count;
    }

    public static void ShuffleByFisherYates<T>(List<T> list)
    {
        // Each position i, from the end, swaps with a random j in 0..i inclusive (the max passed
        // is exclusive, hence i + 1), so every order is equally likely. A list of 3 draws j from
        // {0,1,2}, then from {0,1}; lists of 0 or 1 items stay unchanged.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = RandomRange(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// max exclusive
    public static int RandomRange(int min, int max)
    {
        // RandomRange(0, 3) gives 0, 1 or 2.
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandomRange(float min, float max)
    {
        // Unlike the int overload, Unity's float Random.Range can return max itself.
        return UnityEngine.Random.Range(min, max);
    }

    public static int ParseInt(string s)
    {
        // Surrounding whitespace is trimmed and the invariant culture is used; null, empty or
        // non-numeric text, or a value outside int, throws.
        return int.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
    }

    public static float ParseFloat(string s)
    {
        // The invariant culture makes '.' the decimal separator on every device: "1.5" gives 1.5
        // whatever the locale.
        return float.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// The text on one line: line breaks become spaces.
    public static string NormalString(string s)
    {
        // "\r\n" is replaced first so a Windows line break becomes one space, not two: "a\r\nb"
        // gives "a b".
        return s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
    }

    public static byte[] Sha1Sum(string s)
    {
        using (SHA1 sha1 = SHA1.Create())
        {
            // The hash covers the UTF-8 bytes of s and comes back as 20 raw bytes; EncodeBase64
            // can turn them into text.
            return sha1.ComputeHash(Encoding.UTF8.GetBytes(s));
        }
    }

    public static string EncodeBase64(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    public static string DecodeBase64S(string base64)
    {
        // Reverses EncodeBase64 for text: the decoded bytes are read as UTF-8. Input that is not
        // valid Base64 throws FormatException.
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }
}
