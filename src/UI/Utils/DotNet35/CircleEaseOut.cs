/*
 * Circular ease-out, sqrt(1 - (p - 1)²): 0 maps to 0, 0.5 to about 0.87, 1 to 1.
 */
using System;

namespace Quaretix.Installer.UI.Utils.DotNet35
{
    internal class CircleEaseOut : IEaseFunction
    {
        public double Function(double progress)
        {
            return Math.Sqrt(1 - (Math.Pow(progress - 1, 2)));
        }
    }
}
