/*
 * Picks the settings window for a bus by its type: ModbusSettings for Modbus, AsciiSettings for
 * ASCIIbus. Any other type throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Buses;

namespace DorneZa
	{
	namespace BusesWindow
		{

		class BusIdentificator : Identificator<IBus>
			{
			protected override ISettingWindow<IBus> GetEditWindow(Type TypeOfElement)
				{
				if (TypeOfElement == typeof(Modbus))
					return new ModbusSettings();

                if (TypeOfElement == typeof(ASCIIbus))
                    return new AsciiSettings();

				throw new Exception("Unknown type of bus to edit");
				}
			}
		}
	}
