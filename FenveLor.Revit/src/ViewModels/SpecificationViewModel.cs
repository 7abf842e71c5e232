/*
 * View model for a specification that holds tree-view node collections plus lists of X grids, Y
 * grids and levels. Setters raise ViewModelBase.RaisePropertyChanged when a property gets a
 * different collection instance. The class is built for XmlSerializer, which needs the
 * parameterless constructor. Only ModelViewName, ModelViewPath, TVItems and Nodes are serialized;
 * the [XmlIgnore] collections are created empty on each construction.
 */
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace FenveLor.ViewModels
{
	[Serializable]
	public class SpecificationViewModel : ViewModelBase
	{
		private ObservableCollection<TVNode> _Nodes = new ObservableCollection<TVNode>();
		private ObservableCollection<TVNode> _TVItems = new ObservableCollection<TVNode>();

		// Parameterless constructor for XmlSerializer
		public SpecificationViewModel()
		{
			// Replaces the Nodes collection made by the field initializer, while _TVItems keeps
			// its initializer instance; the other collections have no initializer and get their
			// only instance here.
			_Nodes = new ObservableCollection<TVNode>();
			_lbtwoItems = new ObservableCollection<TVNode>();
			_GridsX = new ObservableCollection<GridData>();
			_GridsY = new ObservableCollection<GridData>();
			_Levels = new ObservableCollection<LevelData>();
		}

		public string ModelViewName { get; set; }
		public string ModelViewPath { get; set; }


		public ObservableCollection<TVNode> TVItems
		{
			get { return _TVItems; }
			set
			{
				// Compares by reference, so assigning the same instance raises nothing; adds and
				// removes inside a collection are reported by the ObservableCollection itself, not
				// by this setter.
				if (_TVItems != value)
				{
					_TVItems = value;
					RaisePropertyChanged(() => TVItems);
				}
			}
		}
		public ObservableCollection<TVNode> Nodes
		{
			get { return _Nodes; }
			set
			{
				if (_Nodes != value)
				{
					_Nodes = value;
					RaisePropertyChanged(() => Nodes);
				}
			}
		}

		private ObservableCollection<TVNode> _lbtwoItems;
		[XmlIgnore]
		public ObservableCollection<TVNode> lbtwoItems
		{
			get { return _lbtwoItems; }
			set
			{
				if (_lbtwoItems != value)
				{
					_lbtwoItems = value;
					RaisePropertyChanged(() => lbtwoItems);
				}
			}
		}

		private ObservableCollection<LevelData> _Levels;
		[XmlIgnore]
		public ObservableCollection<LevelData> Levels
		{
			get { return _Levels; }
			set
			{
				if (_Levels != value)
				{
					_Levels = value;
					RaisePropertyChanged(() => Levels);
				}
			}
		}

		private ObservableCollection<GridData> _GridsX;
		[XmlIgnore]
		public ObservableCollection<GridData> GridsX
		{
			get { return _GridsX; }
			set
			{
				if (_GridsX != value)
				{
					_GridsX = value;
					RaisePropertyChanged(() => GridsX);
				}
			}
		}

		private ObservableCollection<GridData> _GridsY;
		[XmlIgnore]
		public ObservableCollection<GridData> GridsY
		{
			get { return _GridsY; }
			set
			{
				if (_GridsY != value)
				{
					_GridsY = value;
					RaisePropertyChanged(() => GridsY);
				}
			}
		}
	}
}
