// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): typed values, result buffers and DXF group codes.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : IEnumerable, System.IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) => _values.Add(value);
        public void Add(object value) => _values.Add((TypedValue)value);
        public TypedValue[] AsArray() => _values.ToArray();
        public IEnumerator GetEnumerator() => _values.GetEnumerator();
        public ResultBufferEnumerator GetResultBufferEnumerator() => new ResultBufferEnumerator(_values);
        /// <summary>
        /// Dispose does nothing here, whereas AutoCAD's ResultBuffer frees its native list.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => string.Join(",", _values);
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly IEnumerator<TypedValue> _e;
        internal ResultBufferEnumerator(List<TypedValue> values) { _e = values.GetEnumerator(); }
        public TypedValue Current => _e.Current;
        object IEnumerator.Current => _e.Current;
        public bool MoveNext() => _e.MoveNext();
        public void Reset() => _e.Reset();
    }

    public enum DxfCode
    {
        Invalid = -9999, Operator = -4, Start = 0, Text = 1, XRefPath = 1, BlockName = 2, AttributeTag = 2,
        ShapeName = 3, Handle = 5, LinetypeName = 6, TextStyleName = 7, LayerName = 8, XCoordinate = 10,
        Real = 40, TxtSize = 40, Int16 = 70, Int32 = 90, Visibility = 60, Color = 62, Subclass = 100,
        SoftPointerId = 330, HardPointerId = 340, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002, ExtendedDataLayerName = 1003, ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005, ExtendedDataXCoordinate = 1010, ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataReal = 1040, ExtendedDataDist = 1041, ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071
    }
}
