/*
 * Plain data holders for bill-of-materials work on a Plant 3D drawing. MaterialData keeps a part's
 * properties as parallel Keys and Values lists, and SetName joins selected values into a grouping
 * key. PricingXML stores unit prices in parallel lists under that key, matched ignoring case, and
 * copies them back onto MaterialData. The group classes collect MaterialData with running totals.
 * MaterialDataMultiGroup reads LINKo7PLANTCurrentGlobalVars._savedState when built, so that state
 * must exist first.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Media.Media3D;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using System.Xml.Serialization;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using FenveLor.HelperClasses;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Linq;

namespace FenveLor.Models
{
    /// <summary>
    /// One group of MaterialData with totals that start at zero and an empty collection. Nothing
    /// here adds items or updates the totals.
    /// </summary>
    public class MaterialDataSingleGroup
    {
        public List<MaterialData> MaterialDataCollection { get; set; }
        public int Counts { get; set; }
        public double Areas { get; set; } = 0;
        public double Lengths { get; set; } = 0;
        public double Volumes { get; set; } = 0;
        public double Weights { get; set; } = 0;
        public double Prices { get; set; } = 0;
        public double UnitPrices { get; set; } = 0;
        public string Type { get; set; }
        public string MaterialName { get; set; }
        public string Category { get; set; }
        public string Family { get; set; }
        public string StructuralType { get; set; }

        public MaterialDataSingleGroup()
        {
            MaterialDataCollection = new List<MaterialData>();
            Counts = 0;
            Areas = 0;
            Lengths = 0;
            Volumes = 0;
            Weights = 0;
            Prices = 0;
            UnitPrices = 0;
        }
    }

	public class DocumentObjectIds
	{
		public List<Autodesk.AutoCAD.DatabaseServices.Database> _Documents = new List<Autodesk.AutoCAD.DatabaseServices.Database>();
		public List<List<ObjectId>> _AllObjectIds = new List<List<ObjectId>>() {  };
	}

	public class BOMFiles   //Global class for holding BOM List File information (Name, Path) and a reference to the Project PID drawing associated with the BOM List
	{
		public string Name { get; set; }
		public string Path { get; set; }
		public Autodesk.AutoCAD.ApplicationServices.Document Doc { get; set; }

		public List<Entity> m_SelectedObjects { get; set; } = new List<Entity>();

		public BOMFiles()
		{
			Doc = null;
			Name = "";
			Path = "";
			m_SelectedObjects = new List<Entity>();
		}

	}


	public class MaterialReport
	{
		public MaterialDataMultiGroup _MaterialDataMultiGroup;
		public string Name;
	}

	public class MaterialDataMultiGroup
	{
		public List<MaterialData> _MaterialDataArray { get; set; }

		public List<BuiltInCategory> CategoryRvts { get; set; } = new List<BuiltInCategory>();
		public List<string> Types { get; set; }
		public List<string> MaterialNames { get; set; }
		public List<string> Categories { get; set; }
		public List<string> Families { get; set; }

		public List<string> StructuralTypes { get; set; }

		public List<MaterialDataSingleGroup> MaterialDataSingleCollection { get; set; }

		public int NumberOfBolts { get; set; } = 0;
		/// <summary>
		/// Field initializers run before the constructor body on each construction, so a null
		/// _savedState or Doc makes creating a MaterialDataMultiGroup throw NullReferenceException.
		/// </summary>
		public string ProjectFile = LINKo7PLANTCurrentGlobalVars._savedState.Doc.Name;

		public MaterialDataMultiGroup()
		{
			MaterialDataSingleCollection = new List<MaterialDataSingleGroup>();
			_MaterialDataArray = new List<MaterialData>();
			Types = new List<string>();
			MaterialNames = new List<string>();
			Categories = new List<string>();
			Families = new List<string>();
			StructuralTypes = new List<string>();
		}

	}

	/// <summary>
	/// Four parallel lists describe one priced item per index. Names[i] is the key from
	/// MaterialData.SetName, and UnitPrice[i], CostType[i] and UnitPriceD[i] hold its text price,
	/// cost unit name and numeric price.
	/// </summary>
	public class PricingXML
	{
		public string XMLFileName { get; set; } = "";
		public List<string> Names { get; set; } = new List<string>();
		public List<double> UnitPriceD { get; set; } = new List<double>();
		public List<string> UnitPrice { get; set; } = new List<string>();
		public List<string> CostType { get; set; } = new List<string>();

		/// <summary>
		/// Appends to all four lists together so their indexes stay aligned, storing the cost unit
		/// as its enum name.
		/// </summary>
		void AddItem(MaterialData MatData)
		{
			Names.Add(MatData.SetName());
			UnitPrice.Add(MatData.UnitPrice);
			CostType.Add(MatData._CostUnit.ToString());
			UnitPriceD.Add(MatData.UnitPriceD);
		}

		/// <summary>
		/// Inserts or updates the price for MatData's key. For example, if Names is ["PipeA",
		/// "Elbow"] and SetName gives "pipea", the loop stops at index 0 and entry 0 is
		/// overwritten. With no match, or a match beyond the end of any other list, the item is
		/// appended.
		/// </summary>
		public void SetPrice(MaterialData MatData)
		{
			int index = 0;
			bool bAdded = false;
			string Name0 = MatData.SetName();
			// After the loop, index is the first case-insensitive match, or Names.Count when there
			// is none.
			foreach (string name in Names)
			{
				if (name.Equals(Name0, StringComparison.OrdinalIgnoreCase))
				{
					bAdded = true;
					break;
				}
				index++;
			}
			if (!bAdded)
			{
				AddItem(MatData);
				return;
			}
			if (index < UnitPrice.Count && index < CostType.Count && index < UnitPriceD.Count)
			{
				UnitPrice[index] = MatData.UnitPrice.ToString();
				CostType[index] = MatData._CostUnit.ToString();
				UnitPriceD[index] = MatData.UnitPriceD;
			}
			else
				AddItem(MatData);


		}

		/// <summary>
		/// Copies the stored price and cost unit onto MatData when its key is found and all lists
		/// reach that index. Otherwise MatData is left as it was.
		/// </summary>
		public void GetPrice(ref MaterialData MatData)
		{
			int index = 0;
			bool bFound = false;
			string Name0 = MatData.SetName();
			foreach (string name in Names)
			{
				if (name.Equals(Name0, StringComparison.OrdinalIgnoreCase))
				{
					bFound = true;
					break;
				}
				index++;
			}
			if (bFound)
			{
				try
				{
					if (index < UnitPrice.Count && index < CostType.Count && index < UnitPriceD.Count)
					{
						double x = 0;
						double.TryParse(UnitPrice[index], out x);
						MatData.UnitPriceD = x;
						MatData.UnitPrice = UnitPrice[index];
						// This stored double replaces the value parsed just above, so UnitPriceD
						// ends up equal to UnitPriceD[index].
						MatData.UnitPriceD = UnitPriceD[index];
						// Exact, case-sensitive match on Length, Number, Volume or Weight. Any
						// other stored text keeps MatData's current cost unit.
						if (CostType[index].Equals("Length"))
						{
							MatData._CostUnit = CostUnit.Length;
						}
						else if (CostType[index].Equals("Number"))
						{
							MatData._CostUnit = CostUnit.Number;
						}
						else if (CostType[index].Equals("Volume"))
						{
							MatData._CostUnit = CostUnit.Volume;
						}
						else if (CostType[index].Equals("Weight"))
						{
							MatData._CostUnit = CostUnit.Weight;
						}
					}
				}
				catch
				{

				}
			}
		}
	}


	public class EntityDataExt
	{
		public int ID { get; set; }
		public string PnpClasses { get; set; } = "";
		public int TotalCount { get; set; } = 1;
		public double TotalLength { get; set; }
		public double TotalWeight { get; set; }
		public double TotalVolume { get; set; }


		public List<int> AllMatchingIds = new List<int>();
	}

	/// <summary>
	/// Each set uses the default case-sensitive comparison, so "CS150" and "cs150" are both kept.
	/// </summary>
	public class MatBasicProps
	{
		public HashSet<string> PnpClasses { get; set; } = new HashSet<string>();
		public HashSet<string> Materials { get; set; } = new HashSet<string>();
		public HashSet<string> PartSizeLongDesc { get; set; } = new HashSet<string>();
		public HashSet<string> Specs { get; set; } = new HashSet<string>();
		public HashSet<string> LineNumbers { get; set; } = new HashSet<string>();
		public HashSet<string> Sizes { get; set; } = new HashSet<string>();
		public HashSet<string> Services { get; set; } = new HashSet<string>();
	}

	/// <summary>
	/// A part's data for BOM rows: free-form properties in Keys and Values, plus separate numeric
	/// and text forms of count, length, volume and price.
	/// </summary>
	public class MaterialData
	{
		/// <summary>
		/// XmlSerializer skips EID, so a deserialized instance holds the default ObjectId.
		/// </summary>
		[XmlIgnore]
		public ObjectId EID { get; set; }

		public int PartId { get; set; }

		public List<int> AllMatchingIds;

		/// <summary>
		/// Values[i] belongs to Keys[i]. Lookups index Values by a position found in Keys, so
		/// Values must be at least as long.
		/// </summary>
		public List<string> Keys = new List<string>();
		public List<string> Values = new List<string>();


		public int CountD { get; set; } = 1;
		public string Count { get; set; } = "";
		public string PnpClassName { get; set; } = "";

		public double VolumeD { get; set; } = 0;
		public string Cost { get; set; } = "";
		public string Volume { get; set; } = "";
		public string MaterialUnitWeight { get; set; } = "";
		public double WeightD { get; set; }
		public double Price { get; set; }
		public string UnitPrice { get; set; } = "";
		public double UnitPriceD { get; set; }
		public CostUnit _CostUnit { get; set; } = CostUnit.Number;

		public string VolumeUnits { get; set; } = "";
		public string WeightUnits { get; set; } = "";

		public string Size { get; set; } = "";

		public string Total { get; set; } = "";
		public double LengthD { get; set; } = 0;
		public string LengthS { get; set; } = "";
		public bool bModified { get; set; }
		public int DocIndex { get; set; } = 0;

		public int CobbectorIP { get; set; } = 0;
		public bool IsConnector { get; set; }
		/// <summary>
		/// Returns the marker text for any input. GetValueFromKey reads that marker as not an
		/// additional property, so lookup continues normally.
		/// </summary>
		private string IsAdditionalProp(string s)
		{
			return ".{|IsNotAdditionalProp|}.";
		}
		/// <summary>
		/// Needs an open transaction on EID's database. For PnPClassName on a connector, it opens
		/// the object read-only, also on a locked layer, and returns the Type of the first subpart
		/// whose size properties can be read, or an empty string. Other keys fall through to the
		/// Keys search.
		/// </summary>
		public string GetValueFromKey(string s, Transaction acTrans)
		{
			string ss = IsAdditionalProp(s);
			if (!ss.Equals(".{|IsNotAdditionalProp|}."))
			{
				return ss;
			}
			if (s.Equals("PnPClassName"))
			{
				if (EID.ObjectClass.Name.Equals("AcPpDb3dConnector"))
				{
					Connector conn = acTrans.GetObject(EID, OpenMode.ForRead, false, true) as Connector;
					if (conn != null)
					{
						foreach (var n in conn.AllSubParts)
						{
							try
							{
								if (n is SubPart subpart)
								{
									return subpart.PartSizeProperties.Type;
								}
							}
							catch
							{

							}
						}
					}
					return "";
				}
			}
			// Exact, case-sensitive match. With duplicate keys the first wins, and no match
			// returns an empty string.
			int index = 0;
			if (Keys != null)
			{
				foreach (string key in Keys)
				{
					if (s.Equals(key))
					{
						return Values[index];
					}
					index++;
				}
			}

			return "";
		}

		/// <summary>
		/// Fixed names are answered from the object's own fields before Keys is searched, so
		/// "Length" returns LengthS even if Keys holds Length. For connectors, PnPClassName comes
		/// from the stored field, so no transaction is needed.
		/// </summary>
		public string GetValueFromKey(string s)
		{
			if (s.Equals("Count"))
			{
				return Count;
			}
			if (s.Equals("Cost"))
			{
				return Cost;
			}
			if (s.Equals("Volume"))
			{
				return Volume;
			}
			if (s.Equals("MaterialUnitWeight"))
			{
				return MaterialUnitWeight;
			}
			if (s.Equals("Total"))
			{
				return Total;
			}
			if (s.Equals("UnitPrice"))
			{
				return UnitPrice;
			}
			if (s.Equals("Length"))
			{
				return LengthS;
			}
			if (s.Equals("PnPClassName"))
			{
				if (EID.ObjectClass.Name.Equals("AcPpDb3dConnector"))
				{
					return PnpClassName;
				}
			}

			int index = 0;
			if (Keys != null)
			{
				foreach (string key in Keys)
				{
					if (s.Equals(key))
					{
						return Values[index];
					}
					index++;
				}
			}


			return "";
		}

		/// <summary>
		/// Overwrites every entry whose key matches, unlike the lookups, which stop at the first.
		/// An unknown key is ignored rather than added.
		/// </summary>
		public void SetValueFromKey(string s, string val)
		{
			if (Keys != null)
			{
				for (int i = 0; i < Keys.Count; i++)
				{
					if (s.Equals(Keys[i]))
					{
						Values[i] = val;
					}
				}
			}
		}


		/// <summary>
		/// Builds the key used to group and price parts by concatenating the values of checked
		/// topics in order, with no separator: Size "2" and Spec "CS150" give "2CS150". If the
		/// result is blank or whitespace, it uses nine fixed keys instead.
		/// </summary>
		public string SetName()
		{
			if (LINKo7PLANTGV.Topics.Count == 0)
			{
				FenveLor.HelperClasses.GeneralUtils.GetBOMTotalsOptions();
			}
			string _Name = "";

			if (LINKo7PLANTGV.Topics.Count > 0)
			{
				foreach (var topic in LINKo7PLANTGV.Topics)
				{
					if (topic.IsChecked)
					{
						_Name += GetValueFromKey(topic.Name);
					}
				}
			}
			if (_Name.Trim().Length == 0)
			{
				_Name = GetValueFromKey("PartSizeLongDesc") +
					GetValueFromKey("PnPClassName") +
					GetValueFromKey("Size") +
					GetValueFromKey("Spec") +
					GetValueFromKey("Schedule") +
					GetValueFromKey("LineNumberTag") +
					GetValueFromKey("Service") +
					GetValueFromKey("Material") +
					GetValueFromKey("JointType");
			}
			return _Name;
		}

		/// <summary>
		/// Keys, Values and AllMatchingIds are shared with pd, not copied, so SetValueFromKey on
		/// either object changes both. MaterialUnitWeight, LengthS, Total, CobbectorIP and
		/// IsConnector keep their defaults.
		/// </summary>
		public MaterialData(MaterialData pd)
		{
			this.Keys = pd.Keys;
			this.Values = pd.Values;
			this.CountD = pd.CountD;
			this.VolumeD = pd.VolumeD;
			this.WeightD = pd.WeightD;
			this.Count = pd.Count;
			this.Cost = pd.Cost;
			this.VolumeUnits = pd.VolumeUnits;
			this.WeightUnits = pd.WeightUnits;
			this.Price = pd.Price;
			this.UnitPrice = pd.UnitPrice;
			this.UnitPriceD = pd.UnitPriceD;
			this._CostUnit = pd._CostUnit;
			this.Size = pd.Size;
			this.LengthD = pd.LengthD;
			this.Volume = pd.Volume;
			this.EID = pd.EID;
			this.DocIndex = pd.DocIndex;
			this.bModified = pd.bModified;
			this.AllMatchingIds = pd.AllMatchingIds;
			this.PartId = pd.PartId;
			this.PnpClassName = pd.PnpClassName;
		}

		public MaterialData()
		{
			CountD = 1;
			WeightD = 0;
			LengthD = 0;
			DocIndex = 0;
			MaterialUnitWeight = "";
			Price = 0;
			_CostUnit = CostUnit.Number;
		}
	}



	/// <summary>
	/// One list per steel shape family, all empty at construction. Code defaults to AISC.
	/// </summary>
	public class SteelShapeGroup
	{
		public string UnitSystem { get; set; } = "";
		public string Code { get; set; } = "AISC";
		public List<SteelShape> _WShapes = new List<SteelShape>();
		public List<SteelShape> _CShapes = new List<SteelShape>();
		public List<SteelShape> _WTShapes = new List<SteelShape>();
		public List<SteelShape> _SShapes = new List<SteelShape>();
		public List<SteelShape> _STShapes = new List<SteelShape>();
		public List<SteelShape> _LShapes = new List<SteelShape>();
		public List<SteelShape> _LUShapes = new List<SteelShape>();
		public List<SteelShape> _MShapes = new List<SteelShape>();
		public List<SteelShape> _MCShapes = new List<SteelShape>();
		public List<SteelShape> _MTShapes = new List<SteelShape>();
		public List<SteelShape> _PIPEShapes = new List<SteelShape>();
		public List<SteelShape> _HSSRECShapes = new List<SteelShape>();
		public List<SteelShape> _HSSROUNDShapes = new List<SteelShape>();
		public List<SteelShape> _HSSSQUAREShapes = new List<SteelShape>();
		public List<SteelShape> _HPShapes = new List<SteelShape>();

	}

}
