/*
 * Pairs two values with value equality: Equals compares each side with its type's default comparer
 * and GetHashCode mixes both hashes, so equal pairs hash alike; Pair.Of infers the type arguments.
 */
using System.Collections.Generic;

/// <summary>
/// Two values kept together. Equal by value, so a pair can serve as a dictionary key.
/// </summary>
public class Pair<A, B>
{
    public A First { get; private set; }
    public B Second { get; private set; }

    public Pair(A first, B second)
    {
        First = first;
        Second = second;
    }

    public override bool Equals(object obj)
    {
        // Null, or a pair of other type arguments, gives null here and so is unequal.
        Pair<A, B> other = obj as Pair<A, B>;
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        return EqualityComparer<A>.Default.Equals(First, other.First) &&
            EqualityComparer<B>.Default.Equals(Second, other.Second);
    }

    public override int GetHashCode()
    {
        int first = EqualityComparer<A>.Default.GetHashCode(First);
        int second = EqualityComparer<B>.Default.GetHashCode(Second);
        // The first hash is multiplied by 397 before the XOR, so (a, b) and (b, a) usually hash
        // apart.
        return first * 397 ^ second;
    }

    public override string ToString()
    {
        return "(" + First + ", " + Second + ")";
    }
}

public static class Pair
{
    public static Pair<A, B> Of<A, B>(A first, B second)
    {
        return new Pair<A, B>(first, second);
    }
}
