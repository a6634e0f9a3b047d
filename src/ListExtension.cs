/*
 * Wraps List.Exists so that a match by predicate can be written as a Contains call.
 */
using System;
using System.Collections.Generic;

public static class ListExtension
{
    public static bool Contains<T>(List<T> list, Predicate<T> match)
    {
        return list.Exists(match);
    }
}
