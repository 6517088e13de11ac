/*
 * Holds a game version as four parts, num1, num2, a possibly fractional num3 and a build num4,
 * where num1 = -1 marks a two-part version whose first number is left out of every text form.
 * Versions are built from dotted strings, from a joined integer or float, or from the parts
 * directly, and rendered as display, rich-text, dotted or joined-number strings. Equality and
 * hashing use the joined number from number, while the ordering operators compare the fields in
 * order. The arithmetic operators work part by part.
 */
using UnityEngine;

/// <summary>
///     Utiliser pour l'affichage des infos sur la version du jeu.
///     Fonctionne pour les scb presents et futurs. Compatible avec le serveur de version rentavex existant.
/// </summary>
public class Version
{
    public int num1;
    public int num2;
    /// <summary>
    /// A float so that a fractional last part such as 2.5 survives CreateFromNumber; the
    /// dotted-string parser only stores whole numbers here.
    /// </summary>
    public float num3;
    /// <summary>
    /// Build part; niceNumber shows it only in non-public output and only when it is non-zero.
    /// </summary>
    public int num4;
    public Version(int _num1, int _num2, float _num3, int _num4 = 0)
    {
        num1 = _num1;
        num2 = _num2;
        num3 = _num3;
        num4 = _num4;
    }

    /// <summary>
    /// creates a version from number only
    /// </summary>
    /// <param name="num"></param>
    public Version(int num)
    {
        // Splits by digit count: 42 gives -1, 4, 2 (two-part form), 123 gives 1, 2, 3, and 1234
        // gives 1, 2, 3 with build 4; out-of-range input only logs, leaving every part at 0.
        if (num >= -99 && num <= 99)
        {
            num1 = -1;
            num2 = num / 10;
            num3 = num % 10;
        }
        else if (num >= -999 && num <= 999)
        {
            num1 = num / 100;
            num2 = num % 100 / 10;
            num3 = num % 10;
        }
        else if (num >= -9999 && num <= 9999)
        {
            num1 = num / 1000;
            num2 = (num - 1000 * num1) / 100;
            num3 = (num - 1000 * num1 - 100 * num2) / 10;
            num4 = (int)(num - 1000 * num1 - 100 * num2 - 10 * num3);
        }
        else
        {
            Debug.Log("Creating version information: Input is out of boundaries: " + num + " - [-9999,9999]");
        }
    }

    /// <summary>
    ///     Decimale en plus petit. Pas forcément ingame (sinon pas de débug d'affiché)
    /// </summary>
    public string formattedNumber(float decimalSize = 25f, bool isPublic = true)
    {
        // The fraction of num3 is cut from its string after the leading 0 and wrapped in a size
        // tag, so num3 = 3.5 yields 3<size=25>.5</size>, while a whole num3 puts nothing inside
        // the tag. Non-public output always appends the build, even 0.
        return (num1 != -1 ? num1 + "." : string.Empty) + num2 + "." + (int)num3 + "<size=" + decimalSize + ">" + (num3 - (int)num3).ToString().Substring(1) + "</size>" + (!isPublic ? " [ build " + num4 + " ]" : string.Empty);
    }

    /// <summary>
    ///     Version simple sans information de debug.
    /// </summary>
    public string niceNumber(bool isPublic = true)
    {
        // E.g. parts 1, 2, 3 with build 7 give 1.2.3, or 1.2.3 [ build 7 ] when not public; a zero
        // build is never shown.
        return (num1 != -1 ? num1 + "." : string.Empty) + num2 + "." + num3 + (!isPublic && num4 != 0 ? " [ build " + num4 + " ]" : string.Empty);
    }

    public string fullNumber
    {
        get
        {
            return (num1 != -1 ? num1 + "." : string.Empty) + num2 + "." + num3 + "." + num4;
        }
    }

    public string shortNumber
    {
        get
        {
            // With num1 = -1 the first number is left out, as in fullNumber.
            return number.ToString();
        }
    }

    /// <summary>
    ///     Nombre entier cross-langage.
    /// </summary>
    public int number
    {
        get
        {
            return int.Parse(fullNumber.Replace(".", string.Empty));
        }
    }

    /// <summary>
    ///     Crée une version à partir de la version complète (séparé par des points). Accepte les versions longues ou courtes.
    /// </summary>
    public static Version CreateFromFullNumber(string fullNo)
    {
        // Two parts give a two-part version (num1 = -1), three parts a zero build, and four parts
        // fill every field; int.Parse throws on any non-numeric part.
        string[] nos = fullNo.Split('.');

        if (nos.Length == 2)
            return CreateFromNumbers(-1, int.Parse(nos[0]), int.Parse(nos[1]), 0);
        if (nos.Length == 3)
            return CreateFromNumbers(int.Parse(nos[0]), int.Parse(nos[1]), int.Parse(nos[2]), 0);
        if (nos.Length == 4)
            return CreateFromNumbers(int.Parse(nos[0]), int.Parse(nos[1]), int.Parse(nos[2]), int.Parse(nos[3]));
        else
            if (!string.IsNullOrEmpty(fullNo))
                Debug.Log("Unknown format for version information creation: " + string.Join(",", nos));

        return CreateFromNumbers(0, 0, 0f, 0);
    }

    /// <summary>
    ///     Crée une version à partir du nombre cross-langage.
    /// </summary>
    public static Version CreateFromShortNumber(string shortNo)
    {
        if (string.IsNullOrEmpty(shortNo))
            return CreateFromNumbers(0, 0, 0f, 0);

        return CreateFromNumber(float.Parse(shortNo));
    }

    public static Version CreateFromNumber(float no)
    {
        int num1 = 0;
        int num2 = 0;
        float num3 = 0;
        // The build stays at 0 unless the input has four digits.
        int num4 = 0;

        // Same digit split as the int constructor but in float math, so the lower two ranges keep
        // a fraction in num3: 42.5 gives -1, 4, 2.5. In the four-digit range num3 is truncated:
        // 1234 gives 1, 2, 3, 4.
        if (no >= -99 && no <= 99)
        {
            num1 = -1;
            num2 = (int)(no / 10);
            num3 = no - 10 * num2;
        }
        else if (no >= -999 && no <= 999)
        {
            num1 = (int)(no / 100);
            num2 = (int)((no - 100 * num1) / 10);
            num3 = no - 100 * num1 - 10 * num2;
        }
        else if (no >= -9999 && no <= 9999)
        {
            num1 = (int)(no / 1000);
            num2 = (int)((no - 1000 * num1) / 100);
            num3 = (int)((no - 1000 * num1 - 100 * num2) / 10);
            num4 = (int)(no - 1000 * num1 - 100 * num2 - 10 * num3);
        }
        else
        {
            // Out of range the parts keep their initial 0, so the result is 0.0.0.0.
            Debug.Log("Creating version information: Input is out of boundaries: " + no + " - [-9999,9999]");
        }

        return CreateFromNumbers(num1, num2, num3, num4);
    }


    public static Version CreateFromNumbers(int no1, int no2, float no3, int no4 = 0)
    {
        return new Version(no1, no2, no3, no4);
    }

    public override int GetHashCode()
    {
        unchecked
        {

            int hash = 17;

            // The joined number, as Equals compares it.
            hash = hash * 23 + number.GetHashCode();

            return hash;

        }
    }

    public override bool Equals(object other)
    {
        if (!(other is Version))
            return false;

        var o = (Version)other;
        // Equality compares the joined number only, as GetHashCode does.
        return this.number == o.number;
    }

    public bool IsSameVersion(Version other)
    {
        // Compares the first three parts directly and ignores the build, unlike Equals.
        if (num1 == other.num1 && num2 == other.num2 && num3 == other.num3)
            return true;
        else
            return false;
    }

    public bool IsSameVersionDifferentBuild(Version other)
    {
        return IsSameVersion(other) && num4 != other.num4;
    }

    public static bool operator ==(Version a, Version b)
    {
        // Two nulls are equal and a single null is unequal, so neither side is dereferenced when
        // null.
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            return ReferenceEquals(a, b);
        return a.number == b.number;
    }

    public static bool operator !=(Version a, Version b)
    {
        return !(a == b);
    }

    public static bool operator <(Version a, Version b)
    {
        bool result = false;
        // The first differing part, from num1 down to the build, decides. A two-part version (num1
        // = -1) is therefore lower than any version whose num1 is 0 or more. Null operands throw.
        if (a.num1 < b.num1)
            result = true;
        else if (a.num1 == b.num1 && a.num2 < b.num2)
            result = true;
        else if (a.num1 == b.num1 && a.num2 == b.num2 && a.num3 < b.num3)
            result = true;
        else if (a.num1 == b.num1 && a.num2 == b.num2 && a.num3 == b.num3 && a.num4 < b.num4)
            result = true;
        return result;
    }

    public static bool operator <=(Version a, Version b)
    {
        // Combines the part-wise < with == on the joined number.
        return a < b || a == b;
    }

    public static bool operator >(Version a, Version b)
    {
        bool result = false;
        if (a.num1 > b.num1)
            result = true;
        else if (a.num1 == b.num1 && a.num2 > b.num2)
            result = true;
        else if (a.num1 == b.num1 && a.num2 == b.num2 && a.num3 > b.num3)
            result = true;
        else if (a.num1 == b.num1 && a.num2 == b.num2 && a.num3 == b.num3 && a.num4 > b.num4)
            result = true;
        return result;
    }

    public static bool operator >=(Version a, Version b)
    {
        return a > b || a == b;
    }

    public static Version operator +(Version a, Version b)
    {
        // Adds part by part with no carry, so 1.2.9 plus 0.0.1 gives 1.2.10.
        return new Version(a.num1 + b.num1, a.num2 + b.num2, a.num3 + b.num3, a.num4 + b.num4);
    }

    public static Version operator -(Version a, Version b)
    {
        return new Version(a.num1 - b.num1, a.num2 - b.num2, a.num3 - b.num3, a.num4 - b.num4);
    }

    public override string ToString()
    {
        return "Version: " + fullNumber;
    }
}
