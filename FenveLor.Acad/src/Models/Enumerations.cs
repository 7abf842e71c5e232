/*
 * Defines the enumerations used by the model types; each begins at 0, so an unset field takes the
 * first member, such as Column, XBrace, W, Hour, Length, LocalMachine, Angle or mm_dd_yy.
 */
namespace FenveLor.Models
{
    public enum StructType
    {
        Column=0,
        Beam,
        Connection
    }
    public enum BraceType
    {
        XBrace=0,
        VDiagonalBrace,
        AltDiagonalBrace,
        VBrace,
        InvVBrace,
        KBrace
    }
    public enum SteelShapeType
    {
        W=0,
        C,
        WT,
        S,
        ST,
        L,
        LU,
        M,
        MC,
        MT,
        PIPE,
        HSSREC,
        HSSROUND,
        HSSSQUARE,
        HP
    }
    public enum SchedulePeriod
    {
        Hour=0,
        Day,
        Week
    }
    public enum CostUnit
    {
        Length=0,
        Volume,
        Weight,
        Number,
        /// <summary>
        /// None is 4, after Number, not 0, so an unset CostUnit is Length rather than None.
        /// </summary>
        None
    }
    public enum SourceType
    {
        LocalMachine=0,
        AdeskDrive,
        AdeskBIM360,
        MSAzure
    }
    public enum ElementModifyMode
    {
        Angle,
        XOffset,
        YOffset,
        ZOffset,
        Length,
        Height,
        ZJustification
    }
    public enum DateFormat
    {
        mm_dd_yy,
        dd_mm_yy
    }
}
