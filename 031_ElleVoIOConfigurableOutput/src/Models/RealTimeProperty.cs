using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

using ElleVo.Common.Extensions;
using ElleVo.IO.ConfigurableOutput.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableOutput.Models
{
	/// <summary>
	/// Data provider backed by a live observable property. It is built either from a live property
	/// or from saved XML, and an XML-built instance has no property until OnLoaded resolves it.
	/// </summary>
	public class RealTimeProperty : IDataProvider
	{
		private XElement dataProviderElement;
		private IObservableProperty observableProperty;

		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeProperty"/> class from a real-time object property
		/// </summary>
		/// <param name="observableProperty">The real-time property to use, never null</param>
		public RealTimeProperty(IObservableProperty observableProperty)
		{
			// N.B. we do not support setting RealTimeDevice or RealTimeProperty to null ...

			ObservableProperty = observableProperty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeProperty"/> class from xml
		/// </summary>
		/// <param name="xElement">xmlSetting</param>
		public RealTimeProperty(XElement xElement)
		{
			// N.B. at this point we can only cache the xml data. We need the Real-time data providers to be
			// loaded before we can populate the real-time object data
			dataProviderElement = xElement;
		}

		/// <summary>
		/// Writes the saved form that OnLoaded reads back: a Source element with the data source Id
		/// and Name, holding an Object element with its Type and a Property element with its Name.
		/// </summary>
		public virtual XElement ToXElement(XName name)
		{
			var value = new XElement(name,
				new XAttribute("Type", GetType().Name),
				new XAttribute("Version", "1.0"));

			// Saving needs a resolved property with a parent. An instance still waiting for
			// OnLoaded throws here rather than writing incomplete XML.
			if ((ObservableProperty == null) || (ObservableProperty.Parent == null))
			{
				Trace.WriteLine("Attempt to save Configurable output RealTimeProperty before it has been loaded. Fail");
				throw new Exception("Attempt to save Configurable output before it has been loaded. Fail");
			}

			var dataSource = ObservableProperty.Parent.DataSource;
			// With no data source, only the Type and Version attributes are written. OnLoaded
			// would then find no Source element for that output.
			if (dataSource != null)
			{
				var source = new XElement("Source",
					new XAttribute("Id", dataSource.Id),
					new XAttribute("Name", dataSource.FullName),
					new XElement("Object",
						new XAttribute("Type", ObservableProperty.Parent.ItemType.Name),
						new XElement("Property", new XAttribute("Name", ObservableProperty.Name))));

				value.Add(source);
			}
			return value;
		}

		/// <summary>
		/// Finish initializing the provider by resolving the saved data source and property
		/// </summary>
		/// <param name="availableItems">The available task item definitions</param>
		internal void OnLoaded(IEnumerable<HierarchicalDataSourceFormattableItems> availableItems)
		{
			var source = dataProviderElement.Element("Source");
			// The saved source is matched by Id only. The saved Name attribute is not used when
			// loading.
			var sourceId = (Guid) source.Attribute("Id");

			HierarchicalDataSourceFormattableItems dataSourceItem = null;
			// The first collection that holds the Id wins, so a duplicate Id in a later collection
			// is never reached.
			foreach (var availableItem in availableItems)
			{
				dataSourceItem = availableItem.All.FirstOrDefault(i => i.Id == sourceId);
				if (dataSourceItem != null)
				{
					break;
				}
			}

			if (dataSourceItem == null)
			{
				// this is a failure to load a saved configuration
				throw new ArgumentOutOfRangeException();
			}

			var objectElement = source.Element("Object");
			// The saved object type is read, so a missing Type attribute throws, but its value is
			// not used.
			_ = objectElement.Attribute("Type").Value;

			var dataSource = dataSourceItem.ObservableDataSource;
			if (dataSource == null)
			{
				throw new ArgumentOutOfRangeException();
			}

			var propertyElement = objectElement.Element("Property");
			var propertyName = propertyElement.Attribute("Name").Value;
			// First throws when no property has the saved name. The null check below therefore
			// never fires for a missing name.
			ObservableProperty = dataSource.ObservableProperties.First(p => p.Name == propertyName);

			if (ObservableProperty == null)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The cached XML is dropped once resolved, so OnLoaded can run only once per instance.
			dataProviderElement = null;
		}

		public string Name
		{
			get { return ObservableProperty.Name; }
		}

		public string FullName
		{
			get { return ObservableProperty.FullName; }
		}

		public IObservableProperty ObservableProperty
		{
			get => observableProperty;
			// Swapping the property moves the subscription: the old property is unsubscribed
			// before the new one is subscribed. Assigning the same instance again changes nothing.
			protected set
			{
				if (observableProperty != value)
				{
					observableProperty?.Unsubscribe();

					observableProperty = value;

					observableProperty?.Subscribe();
				}
			}
		}

		public object GetValue(TimeSpan? maxAge = null)
		{
			// With no maxAge given, TimeSpan.MaxValue is passed, so a reading of any age is
			// accepted.
			return ObservableProperty.GetValue(maxAge ?? TimeSpan.MaxValue);
		}
	}
}
