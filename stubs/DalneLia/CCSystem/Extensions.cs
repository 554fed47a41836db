// Stand-in for DalneLia.CCSystem.Extensions, a library of the maker's that this repo does not hold.
namespace DalneLia.CCSystem.Extensions
{
    public static class NumberExtensions
    {
        public static double BytesToGigabytes(this double bytes)
        {
            return bytes / (1024d * 1024d * 1024d);
        }
    }
}
