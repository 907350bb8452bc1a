/*
 * Shuffles any array in place with Fisher–Yates, using one shared System.Random for every call.
 */
using System;
public static class MSSystemExtenstions
{
    private static Random rng = new Random();

    public static void Shuffle<T>(this T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            // k is drawn before n is decremented, so it can equal the new n and leave that element
            // in place.
            int k = rng.Next(n);
            n--;
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }
}
