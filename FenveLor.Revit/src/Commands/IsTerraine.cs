namespace FenveLor.Commands
{
	/// <summary>
	/// Are we legal?
	/// </summary>
	internal class IsTerraine
	{
		/// <summary>
		/// dlg
		/// </summary>
		MDCXDATAo1.XDATAo1.TerrainView dlg = new MDCXDATAo1.XDATAo1.TerrainView(_ArcId, UserId, "PLANTo3");
		/// <summary>
		/// _ArcId
		/// </summary>
		static string _ArcId = "YOUR_APP_ID";
		/// <summary>
		/// UserId
		/// </summary>
		static string UserId = HelperClasses.LINKo7CurrentGlobalVars.m_UIApplication.Application.LoginUserId;

		/// <summary>
		/// Verify legal rights
		/// </summary>
		/// <returns>if the user is legal after verification, or the reason why not</returns>
		internal bool IsTerain() => HelperClasses.LINKo7GV.m_bExactPoint = Verify();

		bool Verify()
		{
			// A passing check on the current dialog skips any prompt. Any exception counts as not
			// licensed.
			try
			{
				if (dlg.IsTerraineX())
				{
					return true;
				}
				// The new dialog reuses UserId, which is static and read once when the type is
				// first used.
				dlg = new MDCXDATAo1.XDATAo1.TerrainView(_ArcId, UserId, "PLANTo3");
				var r = dlg.ShowDialog();

				// ShowDialog returns a nullable bool, so both false and null fall through to the
				// failure branch.
				if (r == true)
				{
					return true;
				}
				else
				{
					// RetX is only displayed when IsQuazi reports true; false is returned either
					// way.
					if (dlg.IsQuazi())
					{
						HelperClasses.GeneralUtils.DisplayMessage(dlg.RetX());
					}
					return false;
				}
			}
			catch
			{
				return false;
			}
		}
	}

	
}
