/*
 * Marks a settings property so that each change to it saves the settings at once, unless a
 * settings scope is open.
 */
using System;

namespace MELVOLIN.Common.Settings
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class AutoSaveAttribute : Attribute
    {
    }
}
