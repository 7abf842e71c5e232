/*
 * External event handler that carries out queued requests inside a Revit API context. Execute
 * first makes sure the m_bExactPoint flag is set, showing AutoMapperView if it is not. It then
 * takes the pending RequestId from Request and sends it to CommandExecuter, GeneralUtils,
 * PlantGenerator, RevitElementCreator or FamilyCreator. Most cases record a code in index, and the
 * finally block uses that code to pick which PLANTo3 view to wake, or which document to restore.
 * Exceptions are shown to the user and are not rethrown.
 */
using System;
using Autodesk.Revit.UI;
using FenveLor.Views;

namespace FenveLor.Events;

/// <summary>
/// A wrapper class for ExternalEvent,
/// inheriting IExternalEventHandler
/// </summary>
public class RequestHandler : IExternalEventHandler
{
	#region public members

	/// <summary>
	/// Return the latest external request.
	/// </summary>
	public Request Request
	{
		get
		{
			return m_request;
		}
	}

	/// <summary>
	/// Obsolete. Retrieve a name.
	/// The return is an empty string.
	/// </summary>

	public String GetName()
	{
		return "";
	}

	#endregion //public members

	#region private members

	/// <summary>
	/// index is a field, not a local, so it keeps its value between Execute calls. The
	/// UpdateElement, ManualConnection, AutoConnection, ReplacePipeSize, GenerateNewType,
	/// FlipFitting and RotateFitting cases do not assign it. After those requests, the finally
	/// block acts on the code left by an earlier request.
	/// </summary>
	private int index = -1;
	/// <summary>
	/// The latest external request. 
	/// </summary>
	private Request m_request = new Request();
	#endregion //private members

	/// <summary>
	/// A override of IExternalEventHandler
	/// Execute, which could modify project data.
	/// </summary>
	public void Execute(UIApplication uiapp)
	{
		try
		{
			if (!HelperClasses.LINKo7GV.m_bExactPoint)
			{
				AutoMapperView d = new AutoMapperView();
				d.ShowDialog();
			}
			if (HelperClasses.LINKo7GV.m_bExactPoint)
			{
				// Take supplies the pending request, and RequestId.None means nothing is waiting.
				RequestId request = Request.Take();

				switch (request)
				{
					case RequestId.None:
						{
							// The finally block still runs after this return, using whatever index
							// was left from the last request.
							return;  //no request at this time -> we can leave immediately
						}
					case RequestId.UpdateElement:
						{
							HelperClasses.CommandExecuter.UpdateElement();
							break;
						}
					case RequestId.ViewSelectedElements:
						// The code 123 makes the finally block call WakeExistingModelingViewUp.
						index = 123;
						HelperClasses.CommandExecuter.ViewSelectedElements();
						break;
					case RequestId.FlipWalls:
						// The codes 24, 25, 26, 28, 29, 53, 2501, 2701, 12310, 111129, 123111 and
						// 123115 match no branch in the finally block, so no view is woken after
						// those requests.
						index = 24;
						HelperClasses.CommandExecuter.FlipWalls();
						break;
					case RequestId.DeleteSelectedElements:
						index = 123;
						HelperClasses.CommandExecuter.DeleteSelectedElements();
						break;
					case RequestId.Tranceperancy:
						index = 29;
						HelperClasses.CommandExecuter.SetTranceperancy();
						break;
					case RequestId.ApplyColorInVew:
						index = 111129;
						HelperClasses.CommandExecuter.ApplyColorInVew();
						break;
					case RequestId.ManualConnection:
						HelperClasses.CommandExecuter.ManualConnection();
						break;
					case RequestId.AutoConnection:
						HelperClasses.CommandExecuter.AutoConnection();
						break;
					case RequestId.AutoFit:
						index = 53;
						HelperClasses.CommandExecuter.SetAutoFit();
						break;
					case RequestId.ChangeElementColor:
						index = 28;
						HelperClasses.CommandExecuter.ChangeElementColor();
						break;
					case RequestId.ReplaceSelectedElements:
						try
						{
							// index is set before the call, so a successful replace wakes the
							// modeling view. On an exception, the catch sets -500, which matches
							// no finally branch.
							index = 123;
							HelperClasses.CommandExecuter.ReplaceSelectedElements();
						}
						catch (Exception el)
						{
							// Only this family symbol error gets a message. Any other exception
							// from ReplaceSelectedElements is caught here without one.
							if (el.Message.StartsWith("Family symbol is not valid for this instance"))
							{
								HelperClasses.GeneralUtils.DisplayMessage("Error 404: " + el.Message);
							}
							index = -500;
						}
						break;
					case RequestId.CreateFromAcad:
						index = 25;
						HelperClasses.GeneralUtils.GenerateElements(false);
						HelperClasses.GeneralUtils.DisplayMessage("Done Generating entities...");
						break;
					case RequestId.CreatePipe:
						index = 2501;
						// Each PlantGenerator case creates a new generator instance for the single
						// request.
						Models.PlantGenerator p = new Models.PlantGenerator();
						p.CreateManualPipe();
						break;
					case RequestId.ExtendPipe:
						index = 2501;
						Models.PlantGenerator pt = new Models.PlantGenerator();
						pt.ExtendPipe();
						break;
					case RequestId.CreateEquipment:
						index = 2501;
						Models.PlantGenerator pte = new Models.PlantGenerator();
						pte.CreateEquipment();
						break;

					case RequestId.CreateTee:
						index = 2501;
						Models.PlantGenerator tp = new Models.PlantGenerator();
						tp.CreateManualTee();
						break;

					case RequestId.CreateCoupling:
						index = 2501;
						Models.PlantGenerator pc = new Models.PlantGenerator();
						pc.CreateManualCoupling();
						break;
					case RequestId.CreateCap:
						index = 2501;
						Models.PlantGenerator pct = new Models.PlantGenerator();
						pct.CreateManualCap();
						break;

					case RequestId.CreateValve:
						index = 2501;
						Models.PlantGenerator pcs = new Models.PlantGenerator();
						pcs.CreateManualValve();
						break;
					case RequestId.CreateFlange:
						index = 2501;
						Models.PlantGenerator pcsr = new Models.PlantGenerator();
						pcsr.CreateManualFlange();
						break;
					case RequestId.LoadSymbol:
						index = 2701;
						HelperClasses.GeneralUtils.GetFamilySymbol();
						break;
					case RequestId.CreateElbow:
						index = 2501;
						Models.PlantGenerator pet = new Models.PlantGenerator();
						pet.CreateManualElbow();
						break;
					case RequestId.CreateReducer:
						index = 2501;
						Models.PlantGenerator f = new Models.PlantGenerator();
						f.CreateManualReducer();
						break;
					case RequestId.CreateCross:
						index = 2501;
						Models.PlantGenerator g = new Models.PlantGenerator();
						g.CreateManualCross();
						break;
					case RequestId.GenerateRevitGeometry:
						// The code 2505 makes the finally block call WakeImportView1 after a
						// RevitElementCreator operation.
						index = 2505;
						Models.RevitElementCreator rl = new Models.RevitElementCreator();
						rl.GenerateRevitGeometry();
						break;
					case RequestId.CreateFromGeometry:
						index = 2505;
						Models.RevitElementCreator rll = new Models.RevitElementCreator();
						rll.CreateFromGeometry();
						break;
					case RequestId.CreateInstancesAll:
						index = 2505;
						Models.RevitElementCreator cz = new Models.RevitElementCreator();
						cz.CreateInstancesAll();
						break;
					case RequestId.CreateFromGeometryAll:
						index = 2505;
						Models.RevitElementCreator rg = new Models.RevitElementCreator();
						rg.CreateFromGeometryAll();
						break;
					case RequestId.DeleteImportedElements:
						index = 2505;
						Models.RevitElementCreator rs = new Models.RevitElementCreator();
						rs.DeleteImportedElements();
						break;
					case RequestId.CreateFromAcadBatch:
						index = 26;
						break;
					case RequestId.CreateFromAcadBatchDEL:
						index = 26;
						break;
					case RequestId.ReplacePipeSize:
						Models.PlantGenerator fgh = new Models.PlantGenerator();
						fgh.ReplacePipeSize();
						break;
					case RequestId.GenerateNewType:
						Models.FamilyCreator fen = new Models.FamilyCreator();
						fen.CreateNewType(HelperClasses.LINKo7GV._Selecteditm);
						break;

					case RequestId.FlipFitting:
						Models.PlantGenerator jg1 = new Models.PlantGenerator();
						jg1.FlipFitting();
						break;

					case RequestId.RotateFitting:
						Models.PlantGenerator jg = new Models.PlantGenerator();
						jg.RotateFitting();
						break;
					case RequestId.LoadFamilySysmbols:
						// index is set to -1 before the call and to 1231 after it, so
						// WakeImportView runs only if GetFamilySymbol returns normally. If it
						// throws, index stays -1 and no view is woken.
						index = -1;
						HelperClasses.GeneralUtils.GetFamilySymbol();
						index = 1231;
						break;
					case RequestId.LoadFamilySysmbols_Route:
						index = -1;
						HelperClasses.GeneralUtils.GetFamilySymbol();
						// familyType can be null after the load, and in that case no confirmation
						// is shown.
						if (HelperClasses.LINKo7CurrentGlobalVars._savedState.familyType != null)
						{
							HelperClasses.GeneralUtils.DisplayMessage(HelperClasses.LINKo7CurrentGlobalVars._savedState.familyType.Name + " has been set");
						}
						index = 12310;
						break;
					case RequestId.CreateInstances:
						{
							index = 2505;
							Models.RevitElementCreator rb = new Models.RevitElementCreator();
							rb.CreateInstances();
							break;
						}
					case RequestId.AutoRoutePipe:
						{
							// The same -1-before, code-after pattern is used here: a throwing
							// AutoRoutePipe leaves -1, and 123111 matches no finally branch either
							// way.
							index = -1;
							Models.RevitElementCreator rbb = new Models.RevitElementCreator();
							rbb.AutoRoutePipe();
							index = 123111;
							break;
						}
					case RequestId.UpdateChangedElementTypes:
						{
							index = -1;
							Models.RevitElementCreator rbbc = new Models.RevitElementCreator();
							rbbc.UpdateChangedElementTypes();
							index = 123115;
							break;
						}
				}
			}
		}
		catch (Exception e)
		{
			// Only the message text is shown, and Execute then returns normally to Revit.
			HelperClasses.GeneralUtils.DisplayMessage(e.Message);
		}
		finally
		{
			// This block runs on every exit path, including the early return for None and after a
			// caught exception.
			if (index == 123)
			{
				PLANTo3Application._app.WakeExistingModelingViewUp();
			}
			else if (index == 2505)
			{
				PLANTo3Application._app.WakeImportView1();
			}
			else if (index == 1231)
			{
				PLANTo3Application._app.WakeImportView();
			}
			else if (index == 2801)
			{
				HelperClasses.LINKo7GV.Doc = HelperClasses.LINKo7CurrentGlobalVars.m_UIDocument.Document;
			}
		}
	}

}
