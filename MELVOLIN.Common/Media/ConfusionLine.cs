/*
 * Stores a line as a point, slope and y-intercept, along with a weight.
 */
namespace MELVOLIN.Common.Media
{
    internal struct ConfusionLine
    {
        public double X;
        public double Y;
        public double M;
        public double YInt;
        public double Amount;
        public ConfusionLine(double x, double y, double m, double yint, bool amount)
        {
            X = x;
            Y = y;
            M = m;
            YInt = yint;
            // A true flag gives a weight of 1, and false gives 0.5.
            Amount = amount ? 1 : 0.5;
        }
    }
}
