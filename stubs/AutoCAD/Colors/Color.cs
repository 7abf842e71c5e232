// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Colors): true colours and ACI colour indexes.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod : byte { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, LayerOff = 198, LayerFrozen = 199, None = 200 }

    public sealed class Color
    {
        private static readonly byte[][] Aci =
        {
            new byte[] { 0, 0, 0 }, new byte[] { 255, 0, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 0, 255, 0 },
            new byte[] { 0, 255, 255 }, new byte[] { 0, 0, 255 }, new byte[] { 255, 0, 255 }, new byte[] { 255, 255, 255 },
            new byte[] { 128, 128, 128 }, new byte[] { 192, 192, 192 }
        };

        private Color(ColorMethod method, short index, byte r, byte g, byte b)
        {
            ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b;
        }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;
        public string ColorName => ToString();
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(Red, Green, Blue);

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            // Indexes outside this table's ten entries all get the RGB 128,128,128 in this stub,
            // whereas AutoCAD gives each index from 1 to 255 its own RGB.
            var rgb = colorIndex >= 0 && colorIndex < Aci.Length ? Aci[colorIndex] : new byte[] { 128, 128, 128 };
            return new Color(colorMethod, colorMethod == ColorMethod.ByLayer ? (short)256 : colorMethod == ColorMethod.ByBlock ? (short)0 : colorIndex, rgb[0], rgb[1], rgb[2]);
        }

        public static Color FromColor(System.Drawing.Color c) => FromRgb(c.R, c.G, c.B);

        public override string ToString() => IsByColor ? Red + "," + Green + "," + Blue : IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : ColorIndex.ToString();
        public override bool Equals(object obj) => obj is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.Red == Red && c.Green == Green && c.Blue == Blue;
        public override int GetHashCode() => (int)ColorMethod ^ (Red << 16) ^ (Green << 8) ^ Blue;
    }
}
