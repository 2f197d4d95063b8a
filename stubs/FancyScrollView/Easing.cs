// Stand-in for FancyScrollView's EasingCore (easing curves for scroll animations).
using System;

namespace EasingCore
{
    /// <summary>
    /// This stub has seven curves; EasingCore also defines sine, expo, back, elastic, bounce and
    /// others.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public delegate float EasingFunction(float t);

    public static class Easing
    {
        public static EasingFunction Get(Ease type)
        {
            switch (type)
            {
                case Ease.InQuad: return t => t * t;
                case Ease.OutQuad: return t => t * (2f - t);
                case Ease.InOutQuad: return t => t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t => t * t * t;
                case Ease.OutCubic: return t => 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t => t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                default: return t => t;
            }
        }
    }
}
