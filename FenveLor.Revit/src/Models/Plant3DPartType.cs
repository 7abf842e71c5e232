/*
 * Kinds of plant piping parts and equipment; Pipe, listed first, is the zero default.
 */
namespace FenveLor.Models;

public enum Plant3DPartType
{
    Pipe,
    Elbow,
    BlindFlange,
    Cap,
    Coupling,
    Cross,
    Flange,
    Olet,
    Plug,
    Reducer,
    Tee,
    Valve,
    Support,
    Instrument,
    Tank,
    Heater,
    Pump,
    Vessel,
    Connector,
    Solid3d
}
