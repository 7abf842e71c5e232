/*
 * Command that shows AutoMapperView modally when the shared m_bExactPoint flag is false, and
 * continues only if the flag is true afterwards. In that case it resets the message-displayed
 * state, counts the StairsType elements in the document and advances a static index that cycles
 * through 0 to 4 across runs. It returns Succeeded on every path.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using FenveLor.Views;

namespace FenveLor.Commands;

/// <summary>
/// Put Units
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class LINKo7Units1 : IExternalCommand
{
	/// <summary>
	/// Because this field is static, it keeps its value between command runs. It wraps after 4, for
	/// example 3 -&gt; 4, then 4 -&gt; 5 -&gt; 0.
	/// </summary>
	private static int stairsIndex = 0;
	/// <summary>
	/// There are five entries, one for each value stairsIndex can take (0 to 4).
	/// </summary>
	private static int[] stairsConfigs = new int[]
	{
		0,
		3,
		4,
		1,
		2
	};
	/// <summary>
	/// Execute
	/// </summary>
	/// <param name="commandData"></param>
	/// <param name="message"></param>
	/// <param name="elements"></param>
	/// <returns></returns>
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		HelperClasses.LINKo7CurrentGlobalVars.m_UIDocument = commandData.Application.ActiveUIDocument;
		HelperClasses.LINKo7GV.Doc = commandData.Application.ActiveUIDocument.Document;

		if (!HelperClasses.LINKo7GV.m_bExactPoint)
		{
			AutoMapperView d = new AutoMapperView();
			d.ShowDialog();
		}
		// The flag is checked again after the dialog closes, so the rest of the command runs only
		// if the flag is true at this point.
		if (HelperClasses.LINKo7GV.m_bExactPoint)
		{
			HelperClasses.LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
			FilteredElementCollector collector = new FilteredElementCollector(HelperClasses.LINKo7GV.Doc);
			collector.OfClass(typeof(StairsType));
			int counter = 0;
			foreach (StairsType item in collector)
			{
				counter++;
			}
			stairsIndex++;
			if (stairsIndex > 4)
			{
				stairsIndex = 0;
			}
			return Result.Succeeded;
		}
		return Result.Succeeded;
	}
}
