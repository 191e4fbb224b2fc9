// Stand-in for Xamarin.Forms.Internals: numeric helpers.
namespace Xamarin.Forms.Internals
{
    public static class NumericExtensions
    {
        public static double Clamp(this double self, double min, double max) => self < min ? min : self > max ? max : self;
    }
}
