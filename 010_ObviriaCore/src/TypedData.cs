/*
 * A display pair of title and text value; the title can come from a DataTypeAlternatives name, and
 * a float value is formatted with two decimals. Two instances are equal when both strings match,
 * and the hash combines the same two strings.
 */
using Obviria.Core.Data;

namespace Obviria.Core
{
    public class TypedData : System.IEquatable<TypedData>
    {
        public string Title { get; set; }
        public string Value { get; set; }

        public TypedData(DataTypeAlternatives dta, float value)
        {
            Title = dta.Name;
            // Uses the current culture, so 3.14159 becomes "3.14" or "3,14" depending on its
            // decimal separator.
            Value = string.Format("{0:0.00}", value);
        }

        public TypedData(DataTypeAlternatives dta, string value)
        {
            Title = dta.Name;
            Value = value;
        }

        public TypedData(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public override int GetHashCode()
        {
            // A null Title or Value makes this throw.
            return Title.GetHashCode() ^ Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TypedData);
        }

        public bool Equals(TypedData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Value == other.Value && Title == other.Title;
        }

        public static bool operator ==(TypedData left, TypedData right)
        {
            // Two nulls are equal, and a null left side against a non-null right is unequal; a
            // null right side falls through to Equals, which returns false.
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(TypedData left, TypedData right)
        {
            if (ReferenceEquals(left, right)) return false;
            if (ReferenceEquals(left, null)) return true;

            return !left.Equals(right);
        }
    }
}
