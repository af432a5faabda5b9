/*
 * String helpers that strip trailing characters; a null argument throws on its Length read.
 */
namespace Obviria.BusinessObjects;

public static class Tool {
    public static string RemoveEndSpaces(string str) {

        if (str.Length == 0) {
            return str;
        }

        while (str.Length > 0 && str[str.Length -1] == ' ') {
            str = str.Remove(str.Length - 1);
        }

        return str;
    }

    /// <summary>
    /// Strips every trailing '0', so "1.50" becomes "1.5", but "100" becomes "1" and "0" becomes an
    /// empty string.
    /// </summary>
    public static string RemoveEndZero(string str) {
        while (str.Length > 0 && str[str.Length - 1] == '0') {
            str = str.Remove(str.Length - 1);
        }

        return str;
    }
}
