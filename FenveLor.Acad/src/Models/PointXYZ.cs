/*
 * Serializable 3D point of x, y, z doubles; the parameterless constructor zeroes all three, the
 * other copies its arguments.
 */
using System;

namespace FenveLor.Models
{
    [Serializable]
    public class PointXYZ
    {
        public PointXYZ()
        {
            x = 0;
            y = 0;
            z = 0;
        }

        public PointXYZ(double _x, double _y, double _z)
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
