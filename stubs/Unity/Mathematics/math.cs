// Stand-in for Unity.Mathematics' math class: the clamp and abs overloads that src calls.
#pragma warning disable CS8981 // the package names the class in lower case
namespace Unity.Mathematics
{
    public static class math
    {
        public static double clamp(double x, double a, double b) => x < a ? a : (x > b ? b : x);
        public static int abs(int x) => x < 0 ? -x : x;
    }
}
