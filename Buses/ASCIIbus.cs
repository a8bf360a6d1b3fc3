using System.Text;
using System.IO.Ports;
using System;

namespace Buses
{
	/// <summary>
	/// Класс управляет обменом с устройством по интерфейсу RS-232 и протоколу ASCII, использует класс SerialPort для обмена данными
	/// </summary>
	public class ASCIIbus: IBus, ISerialInterface
	{
		/// <summary>
		/// Переменная содержит экземпляр класса, реализующего последовательный интерфейс RS-232
		/// </summary>
		protected SerialPort _port;

		/// <summary>
		/// Процедура для инициализации параметров порта для передачи данных
		/// </summary>
		protected virtual void InitializeComponents()
        {
			// The port settings stay at SerialPort defaults until the caller changes them; only
			// timeouts and the line terminator are set here.
			_port = new SerialPort();
			_port.ReadTimeout=500;
			_port.WriteTimeout=500;
			// Replies are read with ReadLine, so each one must end in a carriage return or the
			// read waits for the timeout.
			_port.NewLine="\r";
        }

		/// <summary>
		/// Переменная определяет возможность возможность изменения настроек обменного канала
		/// </summary>
		public bool isSettingable=true;

		/// <summary>
		/// Конструктор объекта
		/// </summary>
		public ASCIIbus()
			:base()
        {
			// Modbus calls this again in its own constructors, so a Modbus instance replaces the
			// SerialPort created here.
			InitializeComponents();
        }


		/// <summary>
		/// Конструктор объекта для порта с определённым именем
		/// </summary>
		public ASCIIbus(string portname)
			:base()
		{
			InitializeComponents();
			_port.PortName=portname;
		}

		/// <summary>
		/// Имя порта
		/// </summary>
		public string PortName {
			get { return _port.PortName; }
			set {
				string oldport = this._port.PortName;
				if(oldport!=value)
				{
					// The name can only change while the port is closed, so the reopen step below
					// is never reached.
					if (isOpen == true)
						throw new OpenBusException("Trying to set port name value on opened port");
					bool need_to_open=!isOpen;
					Close();
					_port.PortName=value;
					if(!need_to_open)
						Open();
				}
			}
		}

		/// <summary>
		/// Скорость передачи данных
		/// </summary>
		public int BaudRate {
			get { return _port.BaudRate; }
			set
            {
				if (isOpen == true)
					throw new OpenBusException("Trying to set BaudRate value on opened port");
				this._port.BaudRate = value;
            }
		}

		/// <summary>
		/// Чётность пакетов
		/// </summary>
		public Parity Parity
        {
			get { return _port.Parity; }
			set {
				if (isOpen == true)
					throw new OpenBusException("Trying to set Parity value on opened port");
				this._port.Parity = value;
			}
        }

		/// <summary>
		/// Временные интервалы пакетов
		/// </summary>
		public StopBits StopBits {
			get { return _port.StopBits; }
			set
			{
				if (isOpen == true)
					throw new OpenBusException("Trying to set StopBits value on opened port");
				this._port.StopBits = value;
			}
		}

		/// <summary>
		/// Булевая переменная, показывающая, открыт ли порт для обмена информации с устройством
		/// </summary>
		public bool isOpen {
				get { return _port.IsOpen; }
		}

		/// <summary>
		/// Процедура для открытия порта
		/// </summary>
		public void Open()
        {
			try
			{
				if (_port.IsOpen)
					return;
				_port.Open();
			} catch(Exception ex)
            {
				throw new OpenBusException("Unable to open serial port "+this.PortName ,ex);
            }
        }

		/// <summary>
		/// Процедура для закрытия порта
		/// </summary>
		public void Close()
		{
			try
			{
				_port.Close();
			}
			catch (InvalidOperationException)
			{ }

		}

		/// <summary>
		/// Представление класса в виде строки
		/// </summary>
		/// <returns>Название класса</returns>
		override public string ToString()
		{
			if (_port.IsOpen)
				return "ASCII";
			else
				return "-ASCII-";
		}


		/// <summary>
		/// Описание обменного канала
		/// </summary>
		public string Description
        {
            get
            {
				StringBuilder result = new StringBuilder();
				result.AppendFormat("{0}, {1}, {2}, ", this.PortName,
					this.BaudRate.ToString(),
					Enum.GetName(typeof(Parity), this.Parity).Substring(0, 1));
				switch (this.StopBits)
				{
					case StopBits.None:
						result.Append("0");
						break;
					case StopBits.One:
						result.Append("1");
						break;
					case StopBits.OnePointFive:
						result.Append("1.5");
						break;
					case StopBits.Two:
						result.Append("2");
						break;
				}
				return result.ToString();
            }
        }

		/// <summary>
		/// Имя порта
		/// </summary>
		public string Port { get { return _port.PortName; } }

		/// <summary>
		/// Функция для посылки команды на устройство
		/// </summary>
		/// <param name="command">Команда для высылки</param>
		/// <returns>Возвращаемое устройством значение</returns>
		virtual public string SendCommand(string command)
		{
			Write(command);
			return Read();
		}

		/// <summary>
		/// Процедура для записи команды в порт
		/// </summary>
		/// <param name="command">Команда для записи</param>
		public void Write(string command)
		{
			// The checksum goes on before WriteLine adds the carriage return, so the terminator is
			// not counted in it.
			if (IsCRC)
				command=GetCRC(command);	//Создание контрольной суммы
			_port.WriteLine(command);
		}

		/// <summary>
		/// Функция получения контрольной суммы для данных
		/// </summary>
		/// <param name="data">Данные, с которыми нужно вычислить контрольную сумму</param>
		/// <returns>Строка с данными с добавлением двух байтов контрольной суммы</returns>
		private string GetCRC(string data)
		{
			// The sum is the low byte of all character codes, written as two uppercase hex digits.
			// For "AB": 65+66=131=0x83, so "AB83" is sent.
			int result = 0;
			char[] symbols = data.ToCharArray();
			foreach (char chars in symbols)
				result += chars;
			result &= 0xFF;
			return data + result.ToString("X").PadLeft(2,'0');
		}

		/// <summary>
		/// Чтение ответа с порта
		/// </summary>
		/// <returns>Строка с информацией со считыванием из устройства</returns>
		public string Read()
        {
			try
			{
				string result=_port.ReadLine();
				// Replies of two characters or fewer are returned unchecked, even when IsCRC is
				// set.
				if (IsCRC && result.Length>2)	//Значит, в принятом пакете содержится два байта CRC-суммы
				{
					string data=result.Substring(0,result.Length-2);
					// The whole line is compared again, so the two checksum digits in the reply
					// must be uppercase hex.
					if(result!=GetCRC(data))	//Если контрольная сумма указанных данных не совпала
						throw new CRCException();					
					return data;
				}else
					return result;
			} catch(CRCException)
            {
				// CRCException is rethrown as is, so that callers can tell it apart from other
				// read failures.
				throw;
            }
			catch (Exception ex)
			{
				throw new ReadException("Read error", ex);
			}
		}

		/// <summary>
		/// Переменная, показывающая, используется ли контроллер CRC-сумм при передаче данных
		/// </summary>
		public bool IsCRC {
			get
			{
				return isCRC;
			}
			set
			{
				isCRC=value;
			}
		}

		/// <summary>
		/// Описание обменного канала с параметрами по умолчанию
		/// </summary>
		virtual public string FullDescription
		{
			get
			{
				return typeof(ASCIIbus).ToString()+((isCRC==true)?".CRC":"");
			}
		}

		/// <summary>
		/// Булевая переменная,отвечающая за использование CRC-суммы
		/// </summary>
		private bool isCRC = false;

		/// <summary>
		/// Процедура для сброса буфера приёма
		/// </summary>
		public void Flush()
        {
			_port.DiscardInBuffer();
        }
	}
}
