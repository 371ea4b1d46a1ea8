/*
 * Declares an attribute with AllMembers and Conditional flags and no behaviour of its own.
 */
using System;

public sealed class PreserveAttribute : System.Attribute
{
    public bool AllMembers;
    public bool Conditional;
}
