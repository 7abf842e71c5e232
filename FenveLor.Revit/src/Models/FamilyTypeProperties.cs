/*
 * Plain data row for one family-type parameter; its strings start empty and IsEnabled starts true.
 */
namespace FenveLor.Models
{
	internal class FamilyTypeProperties
	{
		public string Parameter { get; set; } = "";
		public string Value { get; set; } = "";
		public string Formula { get; set; } = "";
		public bool IsEnabled { get; set; } = true;
		public double ValueD { get; set; }
		public bool IsInstance { get; set; }
	}
}
