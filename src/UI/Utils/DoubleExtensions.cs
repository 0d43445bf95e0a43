using System.Runtime.CompilerServices;

namespace Quaretix.Installer.UI.Utils
{
    public static class DoubleExtensions
    {

        /*
        Mapping is defined as mapping a value from one segment [a1, a2] to another [b1, b2] such 
            that (a1/a2) = (b1/b2). For example, the number 8 is said to be mapped from the segment 
            [0, 10] to the segment [0, 40], because 8 is 80% of the way into the original segment, 
            and 32 (the mapped value) is 80% of the way through the second segment.
        */
        public static double Remap(this double value, double from1, double to1, double from2, double to2)
        {
            // Worked example: Remap(8, 0, 10, 0, 40) gives (8-0)/10*40+0 = 32. When from1 equals
            // to1 the division by zero yields infinity or NaN.
            return (value - from1)/(to1 - from1)*(to2 - from2) + from2;
        }
    }
}
