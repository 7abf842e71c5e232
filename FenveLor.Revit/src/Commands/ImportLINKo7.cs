/*
 * Revit command that stores the application, UI document and document in shared static holders,
 * then runs the IsTerraine check and opens the PLANTo3 import view if the check passes. If the
 * first IsTerain call returns false, it is called once more, so DoIt runs when either call returns
 * true. DoIt clears the stored element data, increments the command counter, sets the Import flag
 * and shows the view. Exceptions are shown as numbered errors, and Execute returns Succeeded on
 * every path.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveLor.Commands
{
	/// <summary>
	/// Import elements into PLANTo3
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ImportLINKo7 : IExternalCommand
	{
		/// <summary>
		/// DoIt
		/// </summary>
		void DoIt()
		{
			HelperClasses.LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
			try
			{
				HelperClasses.LINKo7GV._ElementDataFile.Clear();
				
					HelperClasses.LINKo7GV.bRevmo8CommandIssued++;
					HelperClasses.LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
					try
					{
						HelperClasses.LINKo7GV.Import = true;
						PLANTo3Application._app.ShowImportView(HelperClasses.LINKo7GV.uiapp);
					}
					catch (Exception ex)
					{
						HelperClasses.GeneralUtils.DisplayMessage("Error 42: " + ex.Message);
					}

			}
			catch (Exception ex)
			{
				HelperClasses.GeneralUtils.DisplayMessage("Error 43: " + ex.Message);
			}
		}
		/// <summary>
		/// Execute
		/// </summary>
		/// <param name="commandData"></param>
		/// <param name="message"></param>
		/// <param name="elements"></param>
		/// <returns></returns>
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			HelperClasses.LINKo7CurrentGlobalVars.m_revit = commandData.Application.Application;
			HelperClasses.LINKo7CurrentGlobalVars.m_UIDocument = commandData.Application.ActiveUIDocument;
			HelperClasses.LINKo7GV.Doc = commandData.Application.ActiveUIDocument.Document;
			// DoIt reads uiapp from here, so this assignment must come before DoIt runs.
			HelperClasses.LINKo7GV.uiapp = commandData.Application;

			var isterain1 = new IsTerraine();
			bool dt = isterain1.IsTerain();
			if (dt)
			{
				DoIt();
			}
			else
			{
				// This second call runs the whole check again, and IsTerain stores its result in
				// LINKo7GV.m_bExactPoint.
				if (isterain1.IsTerain())
				{
					DoIt();
				}
			}	

			return Result.Succeeded;
		}
	}
}
