// Stand-in for the external licence client MDCXDATAo1 (the vendor's licence and usage server).
// It is not rebuilt: every check refuses, and it sends nothing anywhere.
namespace MDCXDATAo1.XDATAo1
{
    public class TerrainView
    {
        public TerrainView(string appId, string userId, string product)
        {
        }

        /// <summary>The licence check: the stand-in always refuses.</summary>
        public bool IsTerraineX() => false;

        /// <summary>The sign-in dialog: the stand-in shows nothing and refuses.</summary>
        public bool? ShowDialog() => false;

        public bool IsQuazi() => false;

        public string RetX() => "Licence refused: no licence server is available.";

        /// <summary>Usage ping: sends nothing.</summary>
        public void Pingal(int commandCount, string email, string user, string product)
        {
        }

        /// <summary>Error report: sends nothing.</summary>
        public void ReportError(string message, string email, string product)
        {
        }
    }
}
