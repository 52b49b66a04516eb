/*
 * Holds a data source's identity (id, optional parent id, name, data type name) as a value object.
 * It can be built from XML, copied from a DataSource or another item, and written back to XML.
 * Equality and hashing compare all four fields.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class DataSourceItem : IEquatable<DataSourceItem>
	{
		public Guid Id { get; set; } = Guid.Empty;

		public Guid? ParentId { get; set; }

		public string Name { get; set; } = string.Empty;

		public string DataType { get; set; }

		/// <summary>
		/// Starts from the defaults (empty Guid, empty name, null parent and data type) and
		/// overwrites only what the XML holds, so a null element yields an all-default item.
		/// </summary>
		public static DataSourceItem Create(XElement element)
		{
			var dataSourceItem = new DataSourceItem();

			dataSourceItem.FromXElement(element);

			return dataSourceItem;
		}

		public static DataSourceItem Create(DataSource dataSource)
		{
			// A null Parent or ObservationType leaves ParentId or DataType null.
			return new DataSourceItem
				   {
					   Id = dataSource.Id,
					   ParentId = dataSource.Parent?.Id,
					   Name = dataSource.Name,
					   DataType = dataSource.ObservationType?.Name
				   };
		}

		private DataSourceItem() { }

		public DataSourceItem(DataSourceItem other)
		{
			Id = other.Id;
			ParentId = other.ParentId;
			Name = other.Name;
			DataType = other.DataType;
		}

		public XElement ToXElement(XName name)
		{
			var xElement = new XElement(name,
										new XElement("Id", Id),
										new XElement("Name", Name));
			// Absent values are omitted rather than written empty; FromXElement keeps the current
			// value for missing elements, so a round trip preserves the nulls.
			if (ParentId.HasValue)
			{
				xElement.Add(new XElement("ParentId", ParentId));
			}

			if (DataType != null)
			{
				xElement.Add(new XElement("DataType", DataType));
			}

			return xElement;
		}

		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// A present Id or ParentId whose text is not a Guid makes the cast throw
			// FormatException.
			Id = element.Element("Id") is { } userDataId
					 ? (Guid)userDataId
					 : Id;

			ParentId = element.Element("ParentId") is { } parentId
						   ? (Guid?)parentId
						   : ParentId;

			Name = (string)element.Element("Name") ?? Name;
			DataType = (string)element.Element("DataType") ?? DataType;
		}

		public bool Equals(DataSourceItem other)
		{
			if (other is null)
			{
				return false;
			}

			// && binds tighter than ||, so this is true for the same reference or when all four
			// fields match.
			return ReferenceEquals(this, other)
				   || Id.Equals(other.Id)
				   && ParentId.Equals(other.ParentId)
				   && Name == other.Name
				   && DataType == other.DataType;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
			{
				return false;
			}

			return ReferenceEquals(this, obj)
				   || obj.GetType() == GetType()
				   && Equals((DataSourceItem)obj);
		}

		public override int GetHashCode()
		{
			// ReSharper disable NonReadonlyMemberInGetHashCode
			return Id.GetHashCode() * 397
				   ^ (ParentId.HasValue ? ParentId.GetHashCode() : 0)
				   ^ (Name != null ? Name.GetHashCode() : 0)
				   ^ (DataType != null ? DataType.GetHashCode() : 0);

			// ReSharper restore NonReadonlyMemberInGetHashCode
		}
	}
}
