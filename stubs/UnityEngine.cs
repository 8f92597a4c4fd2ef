// Plain stand-in for the Unity engine: only the members this project calls, so it builds and
// runs outside the engine.
namespace UnityEngine
{
    using System;

    /// <summary>
    /// Base of designer-edited assets. Here a plain class, filled by whatever loads the asset.
    /// </summary>
    public class ScriptableObject
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class Random
    {
        private static readonly System.Random m_random = new System.Random();

        /// <summary>
        /// A whole number from min up to, not including, maxExclusive.
        /// </summary>
        public static int Range(int min, int maxExclusive)
        {
            return m_random.Next(min, maxExclusive);
        }
    }
}
