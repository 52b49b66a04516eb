/*
 * Holds one product's six-register block and exposes typed accessors over fixed indexes 0–5. The
 * copy constructor clones the array, so a copy can be edited without changing the source.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	internal class NavViewProduct : IProductLicense
	{
		private const int NumRegisters = 6;
		
		public NavViewProduct(string name, ushort startAddress)
		{
			Name = name;
			StartAddress = startAddress;
			Registers = new ushort[NumRegisters];
		}

		public NavViewProduct(NavViewProduct other)
		{
			Name = other.Name;
			StartAddress = other.StartAddress;
			Registers = (ushort[])other.Registers.Clone();
		}
		
		public string Name { get; }
		public ushort StartAddress { get; }
		public ushort[] Registers { get; private set; }

		public ProductOptions Options
		{
			get => (ProductOptions)Registers[0];
			set => Registers[0] = (ushort)value;
		}

		public ushort VehicleLimit
		{
			get => Registers[1];
			set => Registers[1] = value;
		}

		public DateTime? MaintenanceEndDate
		{
			get => DateExtensions.RegisterValueToDate(Registers[2]);
			// The date conversion helpers in DateExtensions decide how a null date is stored in
			// the register.
			set => Registers[2] = DateExtensions.DateToRegisterValue(value);
		}

		public Features1 Features1
		{
			get => (Features1)Registers[3];
			set => Registers[3] = (ushort)value;
		}

		public Features2 Features2
		{
			get => (Features2)Registers[4];
			set => Registers[4] = (ushort)value;
		}
		
		public Features3 Features3
		{
			get => (Features3)Registers[5];
			set => Registers[5] = (ushort)value;
		}

		public void ReadRegisters(IDongleApi dongleApi)
		{
			// Replaces the whole array with the block read from StartAddress. The accessors assume
			// the result has at least six entries.
			Registers = dongleApi.ReadBlock(StartAddress, NumRegisters);
		}
	}
}
