namespace FenveLor.Models
{
    /// <summary>
    /// A selected shell; only listed in LINKo7GV._SelectedShells.
    /// </summary>
    public class LKShell
    {
    }

    /// <summary>
    /// A selected display solid; only listed in LINKo7GV._SelectedSolids.
    /// </summary>
    public class DisplaySolidData
    {
    }
}
