/*
 * Pairs a parameter's display name and text value with the Revit Parameter it came from; the
 * constructor sets all three, and each property reads and writes its backing field directly with
 * no checks or change notification.
 */
using Autodesk.Revit.DB;

namespace FenveLor.Models
{
	public class ParamDetails
	{
		string _paramName;
		string _paramValue;
		Parameter _par;
		public ParamDetails(string Name, string Value, Parameter p)
		{
			_paramName = Name;
			_paramValue = Value;
			_par = p;
		}
		public string Name
		{
			get { return _paramName; }
			set
			{
				_paramName = value;
			}
		}
		public Parameter Par
		{
			get { return _par; }
			set
			{
				_par = value;
			}
		}
		public string Value
		{
			get { return _paramValue; }
			set
			{
				_paramValue = value;
			}
		}

	}
}
