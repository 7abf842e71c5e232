/*
 * Carries the name, dimensions and section properties of one steel shape as plain settable
 * properties with no logic; each value holds whatever a caller assigns.
 */
namespace FenveLor.Models
{
	public class SteelShape
	{
		/// <summary>
		/// Like _StructType, starts at its enum's zero value until set.
		/// </summary>
		public SteelShapeType _SteelShapeType { get; set; }

		/// <summary>
		/// The three strings start empty, not null, so they can be concatenated or compared before
		/// any value is set.
		/// </summary>
		public string RevitRFAFilePath { get; set; } = "";
		public string ShapeName { get; set; } = "";
		public string SectionNameKey { get; set; } = "";
		/// <summary>
		/// Every double starts at 0; the class records no unit, so a 0 here cannot be told apart
		/// from an unset value.
		/// </summary>
		public double Width { get; set; }
		public double Height { get; set; }
		public double FlangeThickness { get; set; }
		public double WebThickness { get; set; }
		public double WebFillet { get; set; }
		public double CentroidVertical { get; set; }
		public double SectionArea { get; set; }
		public double FlangeFillet { get; set; }
		public StructType _StructType { get; set; }
		public double NominalWeight { get; set; }
		public double MomentofInertiastrongaxis { get; set; }
		public double MomentofInertiaweakaxis { get; set; }
		public double ElasticModulusstrongaxis { get; set; }
		public double ElasticModulusweakaxis { get; set; }
		public double PlasticModulusstrongaxis { get; set; }
		public double PlasticModulusweakaxis { get; set; }
		public double TorsionalMomentofInertia { get; set; }
		public double WarpingConstant { get; set; }
		public double BoltSpacing { get; set; }
		public double PrincipalAxesAngle { get; set; }
		public double FlangeThicknessLocation { get; set; }
		public double WallNominalThickness { get; set; }
		public double WallDesignThickness { get; set; }
		public double OuterFillet { get; set; }
		public double InnerFillet { get; set; }
		public double Diameter { get; set; }
		public double TopWebFillet { get; set; }
		public double CentroidHorizontal { get; set; }
		public double BoltSpacingShorterFlange { get; set; }
		public double BoltSpacing1LongerFlange { get; set; }
		public double BoltSpacing2LongerFlange { get; set; }
		public double Perimeter { get; set; }
	}
}
