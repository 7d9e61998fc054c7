using System;

/// <summary>
/// An int that is never held as itself in memory: it is stored XOR a random mask, and a fresh
/// mask is drawn for every value. It converts to and from int implicitly; the default value is 0.
/// </summary>
public struct GeminiObfuscatedInteger
{
    private static readonly Random maskSource = new Random();

    private readonly int mask;
    private readonly int masked;

    public GeminiObfuscatedInteger(int value)
    {
        lock (maskSource)
        {
            mask = maskSource.Next(int.MinValue, int.MaxValue);
        }
        masked = value ^ mask;
    }

    private int Value
    {
        get { return masked ^ mask; }
    }

    public static implicit operator GeminiObfuscatedInteger(int value)
    {
        return new GeminiObfuscatedInteger(value);
    }

    public static implicit operator int(GeminiObfuscatedInteger obfuscated)
    {
        return obfuscated.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
