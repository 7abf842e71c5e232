/*
 * Serializable x, y, z double triple; without arguments components stay zero, otherwise copied.
 */
using System;

namespace FenveLor.Models
{
    [Serializable]
    public class VectorXYZ
    {
        public VectorXYZ() { }
        public VectorXYZ(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }
}
