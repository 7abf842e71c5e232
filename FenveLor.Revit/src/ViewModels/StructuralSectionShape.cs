/*
 * Section shape codes with explicit integers. Invalid is -1 and NotDefined is 0, so an unset value
 * means NotDefined. No member has 1, 3 or 4.
 */
using System.Xml.Serialization;
using FenveLor.Models;

namespace FenveLor.ViewModels;

public enum StructuralSectionShape
{
    Invalid = -1,
    NotDefined = 0,
    RectangleParameterized = 2,
    PipeStandard = 5,
    IParallelFlange = 6,
    ISlopedFlange = 7,
    IWideFlange = 8,
    CParallelFlange = 9,
    CSlopedFlange = 10,
    LAngle = 11,
    RectangularBar = 12,
    RoundBar = 13,
    RectangleHSS = 14,
    RoundHSS = 15,
    ISplitParallelFlange = 17,
    ISplitSlopedFlange = 18,
    StructuralTees = 19,
    /// <summary>
    /// IWelded is declared after StructuralTees, but its value 16 falls between RoundHSS (15) and
    /// ISplitParallelFlange (17), so ranges must go by value, not by declaration order.
    /// </summary>
    IWelded = 16,
    CProfile = 20,
    CProfileWithLips = 21,
    CProfileWithFold = 22,
    LProfile = 23,
    LProfileWithLips = 24,
    ZProfile = 25,
    ZProfileWithLips = 26,
    SigmaProfile = 27,
    SigmaProfileWithLips = 28,
    SigmaProfileWithFold = 29,
    UserDefined = 30,
    ConcreteRectangle = 31,
    ConcreteRectangleCut = 32,
    ConcreteT = 33,
    ConcreteCross = 34,
    ConcreteRound = 35,
    PILE_STEEL_PIPE = 36,
    Pile_Cap_1_Pile = 37,
    Pile_Cap_2_Pile = 38,
    Pile_Cap_3_Pile = 39,
    Pile_Cap_4_Pile = 40,
    Pile_Cap_5_Pile = 41,
    Pile_Cap_6_Pile = 42,
    Pile_Cap_7_Pile = 43,
    Pile_Cap_8_Pile = 44,
    Pile_Cap_9_Pile = 45
}
