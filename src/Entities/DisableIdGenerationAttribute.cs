using System;

namespace Garretor.Entities
{
    /// <summary>
    /// On an Id property: the repository keeps the caller's Id on insert instead of generating one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisableIdGenerationAttribute : Attribute
    {
    }
}
