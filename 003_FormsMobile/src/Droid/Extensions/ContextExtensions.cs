/*
 * Converts a count of density-independent pixels into whole device pixels using the context's
 * display metrics.
 */
using Android.Content;
using Android.Util;

namespace Forms.Mobile.Droid.Extensions
{
    public static class ContextExtensions
    {
        public static int Dip(this Context context, int dip)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dip, context.Resources.DisplayMetrics);
        }
    }
}
