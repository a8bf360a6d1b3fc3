using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Buses
{
	public class Modbus : ASCIIbus
	{
		public Modbus()
			:base()
		{
			// This replaces the SerialPort that the base constructor already created, so the port
			// settings go back to the values set there.
			InitializeComponents();
		}


		public Modbus(string portname)
			:base()
		{
			InitializeComponents();
			_port.PortName=portname;
		}


		/// <summary>
		/// Процедура для расчёта контрольной суммы массива данных типа byte[]
		/// </summary>
		/// <param name="data">Указатель на массив данных</param>
		/// <returns>16-битная сумма с порядком байтов Hi-Lo</returns>
		internal UInt32 CountCrc(byte[] data)
		{
			return CountCrc(data, data.Length);
		}

		/// <summary>
		/// Процедура для расчёта контрольной суммы для байтового массива данных
		/// </summary>
		/// <param name="data">Указатель на массив данных</param>
		/// <param name="size">Размер массива</param>
		/// <returns>16-битная контрольная сумма с порядком байтов Hi-Lo</returns>
		internal UInt32 CountCrc(byte[] data, int size)
		{
			UInt32 i, byte2, result;
			// This is the Modbus CRC-16: start value 0xFFFF, reflected polynomial 0xA001, eight
			// shifts per byte.
			result=0xffff;
			for (i=0;i<size;i++)
			{
				byte2=data[i];
				result^=byte2;
				for (int j=0;j<8;j++)
				{
					bool LSB = ((result & 1) == 0 ? false : true);
					result >>= 1;
					if (LSB)
						result ^= 0xA001;
				}
			}
			//Перестановка мест байтов, для представления суммы в формате Hi-Lo
			return (result & 0xFF) << 8 | (result & 0xFF00) >> 8;
		}

		/// <summary>
		/// Процедура для проверки контрольной суммы в принятых данных
		/// </summary>
		/// <param name="data">Данные, сумму в которых необходимо проверить</param>
		protected void checkCRC(byte[] data)
		{
			UInt32 checksum;
			// The last two bytes of a frame are its CRC. A frame shorter than two bytes gives a
			// negative size and fails on indexing.
			checksum = CountCrc(data, data.Length - 2);
			if (checksum != (data[data.Length - 2] << 8 | data[data.Length - 1]))
				throw new CRCException("Error during checking CRC checkum");
		}

		/// <summary>
		/// Процедура для возбуждения соответствующего исключения по ошибке из принятого пакета
		/// </summary>
		/// <param name="exc">Код ошибки из сообщения устройства</param>
		protected void getException(byte exc)
		{
			switch (exc)
			{
				case 1:	//ILLEGAL FUNCTION 
					throw new UnknownFunctionException("Unknown function has been send on the bus");
				case 2: //ILLEGAL DATA ADDRESS
					throw new BadRegisterCountException("Bad register count in last command");
				case 3: //ILLEGAL DATA VALUE 
					throw new CommandException("Command exception - perhaps bad data");
				case 4:	//DEVICE FAILURE 
					throw new InputOutOfRangeException("Input out of range - may be shortcuted or unplugged");
				default:
					throw new ReadException("Unknown exception, it wasnt be known from errorcode "+exc.ToString());				
			}
		}

		/// <summary>
		/// Процедура для записи данных в обменный порт
		/// </summary>
		/// <param name="data">Указатель на исходные данные</param>
		public void SendBytes(byte[] data)
		{
			try
			{
				UInt32 crc=CountCrc(data);
				byte[] data2 = new byte[data.Length + 2];
				data.CopyTo(data2, 0);
				// The swapped CRC is written high byte first, so the low byte of the real CRC goes
				// out first.
				data2[data.Length] = (byte)(crc >> 8);
				data2[data.Length + 1] = (byte)crc;
				_port.Write(data2,0,data2.Length);
			} catch(Exception ex)
            {
				throw new WriteException("An error during sending data "+data.ToString()+" to the bus",ex);
            }
		}

		/// <summary>
		/// Процедура для получения массива данных из порта
		/// </summary>
		/// <returns>Массив принятых данных без контрольной суммы</returns>
		public byte[] RecieveBytes()
		{
			List<byte> temp = new List<byte>();
			try
			{
				bool exceptionFlag=false;
				byte exceptionCode=0;

				//Получение адреса устройства и кода функции
				temp.Add((byte)_port.ReadByte());
				temp.Add((byte)_port.ReadByte());
				
				byte length;
				// For function codes 3, 4 and 17 the third byte is the count of data bytes that
				// follow, before the two CRC bytes.
				if (temp[1] == 3 || temp[1] == 4 || temp[1] == 17)	//Код функции
				{
					length=(byte)_port.ReadByte();	//Определение длины сообщения
					temp.Add(length);
					for(int i=0;i<length;i++)		//Инициализация приёма байтов
						temp.Add((byte)_port.ReadByte());
					temp.Add((byte)_port.ReadByte());//Старший байт контрольной суммы
					temp.Add((byte)_port.ReadByte());//Младший байт контрольной суммы
				}
				else if (temp[1] >= 128)
				{
					exceptionFlag=true;				//Значит, сообщение с устройства - код соответствует ошибке
					exceptionCode=(byte)_port.ReadByte();	//Код ошибки
					temp.Add(exceptionCode);
					temp.Add((byte)_port.ReadByte());		//Получение старшего байта CRC-суммы
					temp.Add((byte)_port.ReadByte());		//Получение младшего байта CRC-суммы
				}
				else if (temp[1] == 6)		//Данный код - для заранее известной длины сообщения
				{
					// Replies to functions 6 and 8 have a fixed length of six more bytes: four
					// data bytes and the CRC.
					for(int i=0;i<6;i++)
						temp.Add((byte)_port.ReadByte());
				}
				else if (temp[1] == 8)
				{
					for(int i=0;i<6;i++)
						temp.Add((byte)_port.ReadByte());
				}
				else		//Длина сообщения - неизвестна
				{
					// For any other function code, bytes are read until the read timeout, so the
					// call always takes at least 500 ms.
					try
					{
						while (true)
						{
							temp.Add((byte)_port.ReadByte());
						}
					}
					catch (TimeoutException )
					{
					}						
				}
				//Проверка контрольной суммы
				checkCRC(temp.ToArray());
				if (exceptionFlag)
					getException(exceptionCode);
				byte[] result = new byte[temp.Count - 2];
				for(int i=0;i<result.Length;i++)
					result[i]=temp[i];
				return result;
			} catch(CRCException)
            {
				throw;
            }
			catch(ReadException)
            {
				throw;
            }
			catch(Exception ex)
            {
				throw new ReadException("Exception during waiting for data on the bus",ex);
            }
		}

		/// <summary>
		/// Представление класса в виде строки
		/// </summary>
		/// <returns>Имя класса</returns>
		override public string ToString()
		{
			if (_port.IsOpen)
				return "Modbus";
			else
				return "-Modbus-";
		}

		/// <summary>
		/// Функция для отправки привязанного к устройству сообщения и получения ответа
		/// </summary>
		/// <param name="command">Строка, представляющая текст отсылаемого сообщения</param>
		/// <returns>Возвращает строку с комментарием на полученное сообщение</returns>
		override public string SendCommand(string command)
		{
			List<byte> sendbyte = new List<byte>();
			byte temp = 0;
			bool ishi = true;

			// Spaces, colons and dashes are skipped as separators, so "01 03-00:00" and "01030000"
			// give the same bytes.
			foreach (char c in command)
			{
				switch (c)
				{
					case ' ':
					case ':':
					case '-':
						continue;
					default:
						// Two hex digits make one byte, high digit first. For example "1A" gives
						// 0x10, then 0x1A.
						temp |= CharToByte(c);
						if (ishi)
							temp <<= 4;
						else
						{
							sendbyte.Add(temp);
							temp = 0;
						}
						ishi = !ishi;
						break;
				}
			}
			if (!ishi)
				throw new FormatException("Not even count of symbols");
			// The caller writes only the address, function and data; SendBytes adds the CRC.
			SendBytes(sendbyte.ToArray());
			byte[] recievedbyte = RecieveBytes();
			StringBuilder result = new StringBuilder();	//Строка, представляющая текст сообщения устройства
			foreach (byte b in recievedbyte)	//Вывод в сообщение в виде строки шестнадцатеричных чисел
			{
				result.Append(b.ToString("X").PadLeft(2, '0'));
				result.Append(" ");
			}
			// For codes 3 and 4, a byte count of 1, 2 or 4 is also shown as a signed big-endian
			// value, for example "00 FF" as " = 255". Other counts are shown only as hex.
			if (recievedbyte.Length >= 4)
			{
				if (recievedbyte[1] == 3 || recievedbyte[1] == 4)
				{
					switch (recievedbyte[2])
                    {
						case 1:
							result.Append(" = ");
							result.Append((sbyte)recievedbyte[3]);
							break;
						case 2:
							result.Append(" = ");
							result.Append((short)(recievedbyte[3] << 8 | recievedbyte[4]));
							break;
						case 4:
							result.Append(" = ");
							result.Append(recievedbyte[3] << 24 | recievedbyte[4] << 16 | recievedbyte[5] << 8 | recievedbyte[6]);
							break;
					}
				}
			}
			return result.ToString();
		}


		/// <summary>
		/// Функция для перевода компонента hex-строки в массив значений байт
		/// </summary>
		/// <param name="c">Член hex-строки</param>
		/// <returns>Представление в виде байта</returns>
		private byte CharToByte(char c)
		{
			if (c >= '0' && c <= '9')
				return (byte)(c - '0');
			else if (c >= 'a' && c <= 'f')
				return (byte)(c - 'a' + 10);
			else if (c >= 'A' && c <= 'F')
				return (byte)(c - 'A' + 10);
			throw new FormatException("Unexpected char '" + c + "'.");
		}

		/// <summary>
		/// Описание обменного канала
		/// </summary>
		override public string FullDescription
		{
			get
			{
				return typeof(Modbus).ToString();
			}
		}

	}
}
