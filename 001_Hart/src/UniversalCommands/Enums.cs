/*
 * Maps the numeric codes used by device commands, statuses, sensor setup, materials, outputs,
 * units, manufacturers and device identifiers to display labels, and maps labels back to codes.
 * Each code table is a nested enum, and each member carries a DescriptionAttribute holding its
 * label. GetDescription reads that attribute for one value through reflection and falls back to
 * the ToString text when there is none. GetValueFromDescription goes the other way: it scans a
 * table's fields for an exact label, and for fields without an attribute it matches the field name
 * instead. The two helpers share no state and need no setup. A label leads back to the same member
 * only when no other member of that table carries the same text.
 */
using System;
using System.ComponentModel;

using System.Linq;
using System.Reflection;

namespace Hart.UniversalCommands
{
	/// <summary>
	/// Static so that GetDescription can be an extension method on any System.Enum. Every code
	/// table is nested in this class, so callers name a table through it, as in Enums.SensorType,
	/// and can call value.GetDescription() on a member of any of them.
	/// </summary>
	public static class Enums
	{
		/// GetDescription
		public static string GetDescription(this System.Enum e)
		{
			// GetType returns the concrete enum type even though e arrives typed as System.Enum,
			// which lets one method serve every table in this class. A null e throws on this call,
			// before any of the null-conditional steps below can take effect.
			Type type = e.GetType();
			// Looks the member up by the name ToString produces, keeps only the field and reads
			// its DescriptionAttribute without searching inherited attributes; SingleOrDefault
			// gives null when no attribute is present. A value with no single named member makes
			// ToString return text that no member is called, such as "80" for DeviceStatusFlags
			// with bits 0x40 and 0x10 set, so GetMember finds nothing and the chain ends in null.
			var attr = type?.GetTypeInfo()?.GetMember(e.ToString())?.FirstOrDefault(member => member.MemberType == MemberTypes.Field)?.GetCustomAttributes(typeof(DescriptionAttribute), false)?.SingleOrDefault();
			// The ToString text is used only when the attribute is missing; ?? tests for null and
			// nothing else, so a member whose label is the empty string, such as
			// SensorType.Nothing or UnitsCodes.UNDEFINED, yields an empty label rather than its
			// name. Where two members share a value, as two ManufactorID members do with 24688,
			// ToString picks one of the names, and the label returned is that member's.
			return (attr as DescriptionAttribute)?.Description ?? e.ToString();
		}
		/// Enum -> Value
		public static T GetValueFromDescription<T>(string description)
		{
			// T carries no enum constraint, so the check that it is an enum has to happen here at
			// run time instead of at compile time.
			var type = typeof(T);
			if (!type.IsEnum)
			{
				// Any non-enum T, such as int or string, stops here before a single field is read.
				// The exception type differs from the one thrown when no match is found, so
				// callers can tell a wrong type from an unknown label.
				throw new InvalidOperationException();
			}

			// Each member's field is tried in turn and the first match returns at once, so when
			// several members of a table share a label, only the first one the loop reaches can
			// ever be found this way. Several tables here repeat labels, for example the
			// expansion, undefined and reserved labels in ManufactorID, or one device label used
			// for several DeviceID codes.
			foreach (var field in type.GetFields())
			{
				// A field with a DescriptionAttribute is matched only by that text and its name is
				// ignored. With GetValueFromDescription<WriteProtect>("No"), the No member is
				// skipped because its label is "Не установлена"; no other field matches, and the
				// call ends in the ArgumentException at the end of the method.
				if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
				{
					// The comparison is ordinal and case-sensitive, with no trimming, so "pt100"
					// or "Pt100 " won't find SensorType.Pt100, while "Pt100" will. A lookup must
					// therefore pass exactly the text GetDescription produced.
					if (attribute.Description == description)
						return (T)field.GetValue(null);
				}
				else
				{
					// Only fields without the attribute fall through to a comparison with the
					// identifier itself. Under the same exact-text rule, "yes" would not match a
					// field named Yes.
					if (field.Name == description)
						return (T)field.GetValue(null);
				}
			}

			// Reached when no label or name matched, including for a null description, since the
			// labels and names compared against it are all non-null. The parameter name is passed
			// so the exception points at the argument that failed.
			throw new ArgumentException("Not found.", nameof(description));
		}

		/// <summary>
		/// Byte-backed like most tables here, so any value converts to and from a single byte.
		/// Codes 0 and 1 say whether protection is set. Codes 250 to 253 carry the same four
		/// labels, not used, none, unknown and special, as the same codes in TransferFunction,
		/// LoopCurrentMode, AlarmLevel, UnitsCodes and VariableClassisication.
		/// </summary>
		public enum WriteProtect : byte
		{
			[DescriptionAttribute("Не установлена")]
			No = 0,
			[DescriptionAttribute("Установлена")]
			Yes = 1,
			/// <summary>
			/// The shared codes sit far above 1. A byte from 2 to 249 has no member here, so
			/// GetDescription returns its digits, for example "7".
			/// </summary>
			[DescriptionAttribute("Не использовано")]
			NotUsed = 250,
			[DescriptionAttribute("Нету")]
			None = 251,
			[DescriptionAttribute("Неизвестный")]
			Unknown = 252,
			[DescriptionAttribute("Специальный")]
			Special = 253

		}
		/// <summary>
		/// Has a single member, 253, whose label is the same text ManufactorID gives its own 253
		/// member. A 253 therefore shows the same label whichever of the two tables it is read
		/// through.
		/// </summary>
		public enum PrivateLabelDistributer : byte
		{
			[DescriptionAttribute("Sample Devices")]
			Special = 253
		}

		/// <summary>
		/// Sensor element codes run without gaps from 0 to 141, so any byte above 141 has no member
		/// and GetDescription returns its digits. Every member here has a label, so
		/// GetValueFromDescription finds a member only by that exact text, for example "100П" for
		/// P100, and never by an identifier such as "P100".
		/// </summary>
		public enum SensorType : byte
		{
			/// <summary>
			/// The label is empty, so GetDescription gives "" for code 0 rather than the text
			/// "Nothing", and GetValueFromDescription&lt;SensorType&gt;("") returns this member.
			/// </summary>
			[DescriptionAttribute("")]
			Nothing = 0,
			[DescriptionAttribute("Сопротивление")]
			Resistance = 1,
			[DescriptionAttribute("50М")]
			M50 = 2,
			[DescriptionAttribute("100М")]
			M100 = 3,
			[DescriptionAttribute("50П")]
			P50 = 4,
			[DescriptionAttribute("100П")]
			P100 = 5,
			[DescriptionAttribute("500П")]
			P500 = 6,
			[DescriptionAttribute("1000П")]
			P1000 = 7,
			[DescriptionAttribute("Pt50")]
			Pt50 = 8,
			[DescriptionAttribute("Pt100")]
			Pt100 = 9,
			[DescriptionAttribute("Pt500")]
			Pt500 = 10,
			[DescriptionAttribute("Pt1000")]
			Pt1000 = 11,
			[DescriptionAttribute("Ni100")]
			Ni100 = 12,
			[DescriptionAttribute("Ni500")]
			Ni500 = 13,
			[DescriptionAttribute("Ni1000")]
			Ni1000 = 14,
			[DescriptionAttribute("Милливольты")]
			MV = 15,
			/// <summary>
			/// Labels in this run start with a Cyrillic prefix and end with a letter in
			/// parentheses. A lookup has to pass the whole string, prefix and parentheses included;
			/// the letter on its own matches nothing.
			/// </summary>
			[DescriptionAttribute("ТП ХК (L)")]
			XKL = 16,
			[DescriptionAttribute("ТП ЖК (J)")]
			GKG = 17,
			[DescriptionAttribute("ТП НН (N)")]
			HHN = 18,
			[DescriptionAttribute("ТП ХA (K)")]
			XAK = 19,
			[DescriptionAttribute("ТП ПП (S)")]
			PPS = 20,
			[DescriptionAttribute("ТП ПП (R)")]
			PPR = 21,
			[DescriptionAttribute("ТП ПР (B)")]
			PRB = 22,
			[DescriptionAttribute("ТП A1")]
			A1 = 23,
			[DescriptionAttribute("ТП A2")]
			A2 = 24,
			[DescriptionAttribute("ТП A3")]
			A3 = 25,
			[DescriptionAttribute("ТП MК (T)")]
			MKT = 26,
			[DescriptionAttribute("ТП XКн (E)")]
			XKE = 27,
			[DescriptionAttribute("ТП MК (M)")]
			MKM = 28,
			/// <summary>
			/// From here on the shorter attribute name Description is used. C# resolves it to the
			/// same DescriptionAttribute type, so both helpers treat these members exactly like the
			/// ones declared with the long form.
			/// </summary>
			[Description("Na")]
			Na = 29,
			/// <summary>
			/// Codes 30 to 43 share a Transmitter prefix. The label has a space where the
			/// identifier has an underscore, so a lookup must use the spaced form.
			/// </summary>
			[Description("Transmitter EcnoFM3051")]
			Transmitter_EcnoFM3051 = 30,
			[Description("Transmitter EcnoFP5051")]
			Transmitter_EcnoFP5051 = 31,
			[Description("Transmitter EcnoFM3151")]
			Transmitter_EcnoFM3151 = 32,
			[Description("Transmitter EcnoFM2051")]
			Transmitter_EcnoFM2051 = 33,
			[Description("Transmitter EcnoFP4051")]
			Transmitter_EcnoFP4051 = 34,
			[Description("Transmitter EcnoFP2061")]
			Transmitter_EcnoFP2061 = 35,
			[Description("Transmitter EcnoFP2051")]
			Transmitter_EcnoFP2051 = 36,
			[Description("Transmitter EcnoFP2050")]
			Transmitter_EcnoFP2050 = 37,
			[Description("Transmitter EcnoFM2050")]
			Transmitter_EcnoFM2050 = 38,
			[Description("Transmitter EcnoFP2010")]
			Transmitter_EcnoFP2010 = 39,
			[Description("Transmitter EcnoFP4013")]
			Transmitter_EcnoFP4013 = 40,
			[Description("Transmitter EcnoFP2013")]
			Transmitter_EcnoFP2013 = 41,
			[Description("Transmitter EcnoFM2011")]
			Transmitter_EcnoFM2011 = 42,
			[Description("Transmitter EcnoFP2011")]
			Transmitter_EcnoFP2011 = 43,
			[Description("DatumO2151")]
			DatumO2151 = 44,
			[Description("XP2553GX")]
			XP2553GX = 45,
			[Description("EJX430A")]
			EJX430A = 46,
			[Description("LD301")]
			LD301 = 47,
			[Description("NMG3051")]
			NMG3051 = 48,
			[Description("NMG4101")]
			NMG4101 = 49,
			[Description("NIR288")]
			NIR288 = 50,
			[Description("Metran150")]
			Metran150 = 51,
			[Description("Sapphire22")]
			Sapphire22 = 52,
			[Description("Elemer")]
			Elemer = 53,
			[Description("Metran55")]
			Metran55 = 54,
			[Description("Honeywell")]
			Honeywell = 55,
			[Description("Yokogawa")]
			Yokogawa = 56,
			[Description("Ehcom")]
			Ehcom = 57,
			[Description("Toray")]
			Toray = 58,
			[Description("Rosemount3051")]
			Rosemount3051 = 59,
			[Description("Rosemount2051")]
			Rosemount2051 = 60,
			[Description("Metran100")]
			Metran100 = 61,
			[Description("OBEH200")]
			OBEH200 = 62,
			[Description("Altair")]
			Altair = 63,
			[Description("Akatherm")]
			Akatherm = 64,
			[Description("Yokogawa3051")]
			Yokogawa3051 = 65,
			[Description("DatumO3151")]
			DatumO3151 = 66,
			[Description("Ametek")]
			Ametek = 67,
			[Description("Sapphire22DP")]
			Sapphire22DP = 68,
			[Description("Metran27DD")]
			Metran27DD = 69,
			[Description("YokogawaEJA930")]
			YokogawaEJA930 = 70,
			[Description("Another")]
			Another = 71,
			/// <summary>
			/// Codes 72 to 98 form one run of M-prefixed labels. Each label equals its identifier
			/// except for code 74.
			/// </summary>
			[Description("M0")]
			M0 = 72,
			[Description("M1")]
			M1 = 73,
			/// <summary>
			/// The label uses a comma where the identifier has an underscore, because a comma can't
			/// appear in a C# identifier. Looking up this member means passing "M2,5" exactly.
			/// </summary>
			[Description("M2,5")]
			M2_5 = 74,
			[Description("M6")]
			M6 = 75,
			[Description("M10")]
			M10 = 76,
			[Description("M16")]
			M16 = 77,
			[Description("M25")]
			M25 = 78,
			[Description("M40")]
			M40 = 79,
			[Description("M60")]
			M60 = 80,
			[Description("M160")]
			M160 = 81,
			[Description("M250")]
			M250 = 82,
			[Description("M400")]
			M400 = 83,
			[Description("M600")]
			M600 = 84,
			[Description("M1000")]
			M1000 = 85,
			[Description("M1600")]
			M1600 = 86,
			[Description("M2500")]
			M2500 = 87,
			[Description("M4000")]
			M4000 = 88,
			[Description("M6000")]
			M6000 = 89,
			[Description("M10000")]
			M10000 = 90,
			[Description("M16000")]
			M16000 = 91,
			[Description("M25000")]
			M25000 = 92,
			[Description("M40000")]
			M40000 = 93,
			[Description("M60000")]
			M60000 = 94,
			[Description("M100000")]
			M100000 = 95,
			[Description("M160000")]
			M160000 = 96,
			[Description("M250000")]
			M250000 = 97,
			[Description("M400000")]
			M400000 = 98,
			/// <summary>
			/// Labels from here on are the identifiers with underscores turned into spaces, so
			/// GetValueFromDescription&lt;SensorType&gt;("A RTD") finds A_RTD, while "A_RTD" finds
			/// nothing and throws.
			/// </summary>
			[Description("Types Thermistor YSI NeutralTransmissions")]
			Types_Thermistor_YSI_NeutralTransmissions = 99,
			[Description("Types RTD Business")]
			Types_RTD_Business = 100,
			[Description("Types ThermocoupleBusiness")]
			Types_ThermocoupleBusiness = 101,
			[Description("Types RTD")]
			Types_RTD = 102,
			[Description("A Thermocouple")]
			A_Thermocouple = 103,
			[Description("A RTD")]
			A_RTD = 104,
			[Description("B RTD 385Curve")]
			B_RTD_385Curve = 105,
			[Description("C Thermocouple")]
			C_Thermocouple = 106,
			[Description("D Thermocouple")]
			D_Thermocouple = 107,
			[Description("D RTD 385Curve")]
			D_RTD_385Curve = 108,
			[Description("E RTD 3916Curve")]
			E_RTD_3916Curve = 109,
			[Description("F Thermocouple")]
			F_Thermocouple = 110,
			[Description("G Thermocouple")]
			G_Thermocouple = 111,
			[Description("H ThermocoupleBusiness")]
			H_ThermocoupleBusiness = 112,
			[Description("H RTD 3926 ITS 90")]
			H_RTD_3926_ITS_90 = 113,
			[Description("NBS Thermocouple")]
			NBS_Thermocouple = 114,
			[Description("U Thermocouple")]
			U_Thermocouple = 115,
			[Description("I RTD 3918 ITS 90 3")]
			I_RTD_3918_ITS_90_3 = 116,
			[Description("Linear mV mA")]
			Linear_mV_mA = 117,
			[Description("Raw Rtd")]
			Raw_Rtd = 118,
			[Description("USB Thermocouple")]
			USB_Thermocouple = 119,
			[Description("USB RTD")]
			USB_RTD = 120,
			[Description("PT100 a391")]
			PT100_a391 = 121,
			[Description("PT200 a385")]
			PT200_a385 = 122,
			[Description("Cu100")]
			Cu100 = 123,
			[Description("Cu50")]
			Cu50 = 124,
			[Description("TСМ1000 a428")]
			TСМ1000_a428 = 125,
			[Description("PtCo")]
			PtCo = 126,
			[Description("U 01V")]
			U_01V = 127,
			[Description("U 025V")]
			U_025V = 128,
			[Description("U 05V")]
			U_05V = 129,
			[Description("U 02V")]
			U_02V = 130,
			[Description("U Neg 01V 01V")]
			U_Neg_01V_01V = 131,
			[Description("WRP 324")]
			WRP_324 = 132,
			[Description("WRP 324 1")]
			WRP_324_1 = 133,
			[Description("WRC 334")]
			WRC_334 = 134,
			[Description("WRC 338")]
			WRC_338 = 135,
			[Description("WRC 339")]
			WRC_339 = 136,
			[Description("WRC 319")]
			WRC_319 = 137,
			[Description("I 020mA")]
			I_020mA = 138,
			[Description("I 420mA")]
			I_420mA = 139,
			[Description("I 05mA")]
			I_05mA = 140,
			[Description("I 010mA")]
			I_010mA = 141
		}
		/// <summary>
		/// Calculation method codes run from 0 to 11 without gaps. Only the first two carry
		/// Cyrillic labels; the rest use their own identifier as label, so for codes 2 to 11
		/// GetDescription returns the same text as ToString.
		/// </summary>
		public enum SensorCalcType : byte
		{
			[DescriptionAttribute("Полином")]
			Poly = 0,
			[DescriptionAttribute("Каллендар – Ван Дюзен")]
			KVD = 1,
			[Description("AbsolutePressure")]
			AbsolutePressure = 2,
			[Description("Orifice")]
			Orifice = 3,
			[Description("Default")]
			Default = 4,
			[Description("Calibration")]
			Calibration = 5,
			[Description("Lin")]
			Lin = 6,
			[Description("Square")]
			Square = 7,
			[Description("Direct")]
			Direct = 8,
			[Description("Inverse")]
			Inverse = 9,
			[Description("InternalPointer")]
			InternalPointer = 10,
			[Description("ExternalPointer")]
			ExternalPointer = 11
		}
		/// <summary>
		/// Connection scheme codes run from 0 to 20 without gaps, and code 0 has an empty label.
		/// Members whose label starts with a digit get a leading underscore, since a C# identifier
		/// can't begin with one. The label keeps the readable form, so "2 wire Linear" maps to
		/// _2_wire_Linear and back.
		/// </summary>
		public enum SensorConnectionScheme : byte
		{
			[DescriptionAttribute("")]
			NOTHING = 0,
			[DescriptionAttribute("Одна ТП")]
			TC = 1,
			[DescriptionAttribute("Одна ТП с внешней компенсацией ХС")]
			TC_Ext = 2,
			[DescriptionAttribute("Две ТП")]
			TC2 = 3,
			/// <summary>
			/// Codes 4, 5 and 6 carry labels ending X4, X3 and X2, the reverse of the code order,
			/// so the code number can't be read as the suffix.
			/// </summary>
			[DescriptionAttribute("Одно ТС X4")]
			TR4 = 4,
			[DescriptionAttribute("Одно ТС X3")]
			TR3 = 5,
			[DescriptionAttribute("Одно ТС X2")]
			TR2 = 6,
			[DescriptionAttribute("Два ТС")]
			TR22 = 7,
			[Description("2 wire LinearAndSquareRoot")]
			_2_wire_LinearAndSquareRoot = 8,
			[Description("Normal")]
			Normal = 9,
			[Description("Subtraction")]
			Subtraction = 10,
			[Description("TwoRemote")]
			TwoRemote = 11,
			[Description("2 wire Linear")]
			_2_wire_Linear = 12,
			[Description("2 wire SquareRoot")]
			_2_wire_SquareRoot = 13,
			[Description("3 wire Linear")]
			_3_wire_Linear = 14,
			[Description("3 wire Discreet")]
			_3_wire_Discreet = 15,
			[Description("3 wire UART")]
			_3_wire_UART = 16,
			[Description("3 wire Discreet UART")]
			_3_wire_Discreet_UART = 17,
			[Description("3P4W")]
			_3P4W = 18,
			[Description("2Wire EX")]
			_2Wire_EX = 19,
			[Description("4Wire EX")]
			_4Wire_EX = 20
		}
		/// <summary>
		/// The labels name ways of combining two readings into one: maximum, minimum, difference,
		/// average, channel redundancy, and an average that uses PV only. The codes run from 0 to
		/// 5, so Max is also default(SensorMathType) and a zero byte reads as maximum.
		/// </summary>
		public enum SensorMathType : byte
		{
			[DescriptionAttribute("Максимальное значение из 2-х")]
			Max = 0,
			[DescriptionAttribute("Минимальное значение из 2-х")]
			Min = 1,
			[DescriptionAttribute("Разница между 2-мя")]
			Diff = 2,
			[DescriptionAttribute("Среднее значение от 2-х")]
			Avg = 3,
			[DescriptionAttribute("Резервирование канала")]
			Reserv = 4,
			[Description("Среднее значение, только PV")]
			Average_UsePV_Only = 5
		}

		/// <summary>
		/// Code 0 is labelled special here and in MaterialMembraneType, MaterialFilling,
		/// MaterialSealingType, ThreadType, ConnectionType and ScalingType. That makes special the
		/// default(T) of each of these tables, so a zero byte or an unset field reads as special.
		/// </summary>
		public enum MaterialType : byte
		{
			[DescriptionAttribute("Специальный")]
			M_SPECIAL = 0,
			[DescriptionAttribute("12Х18Н10Т")]
			M_12X18N10T = 1,
			[DescriptionAttribute("Tantalum")]
			M_TANTALUM = 2,
			[DescriptionAttribute("Titanium")]
			M_TITANIUM = 3,
			[DescriptionAttribute("SS316L")]
			M_SS316L = 4,
			[DescriptionAttribute("Hastelloy C276")]
			M_HASTELLOY_C276 = 5
		}
		/// <summary>
		/// Repeats MaterialType's codes 0 to 5 with the same labels and adds 6 for ceramic. A code
		/// from either table therefore shows the same label through the other only from 0 to 5.
		/// </summary>
		public enum MaterialMembraneType : byte
		{
			[DescriptionAttribute("Специальный")]
			MM_SPECIAL = 0,
			[DescriptionAttribute("12Х18Н10Т")]
			MM_12X18N10T = 1,
			[DescriptionAttribute("Tantalum")]
			MM_TANTALUM = 2,
			[DescriptionAttribute("Titanium")]
			MM_TITANIUM = 3,
			[DescriptionAttribute("SS316L")]
			MM_SS316L = 4,
			[DescriptionAttribute("Hastelloy C276")]
			MM_HASTELLOY_C276 = 5,
			[DescriptionAttribute("Керамика Al₂0₃")]
			MM_CERAMIC = 6
		}
		/// <summary>
		/// Fill codes run from 0 to 4. Code 1 is labelled absent, which is distinct from code 0,
		/// labelled special.
		/// </summary>
		public enum MaterialFilling : byte
		{
			[DescriptionAttribute("Специальный")]
			MF_SPECIAL = 0,
			[DescriptionAttribute("Отсутствует")]
			MF_NONE = 1,
			[DescriptionAttribute("Силиконовое масло")]
			MF_SILICONE_OIL = 2,
			[DescriptionAttribute("Пищевое масло")]
			MF_FOOD_OIL = 3,
			[DescriptionAttribute("Вода")]
			MF_WATER = 4
		}
		/// <summary>
		/// Seal codes run from 0 to 4. Codes 1 to 3 are labelled with material names, and code 4 is
		/// labelled as a welded joint.
		/// </summary>
		public enum MaterialSealingType : byte
		{
			[DescriptionAttribute("Специальный")]
			MS_SPECIAL = 0,
			[DescriptionAttribute("PTFE")]
			MS_PTFE = 1,
			[DescriptionAttribute("VITON")]
			MS_VITON = 2,
			[DescriptionAttribute("NBR")]
			MS_NBR = 3,
			[DescriptionAttribute("Сварное соединение")]
			MS_WELDING = 4
		}

		/// <summary>
		/// Process connection codes run from 0 to 21 without gaps, covering metric, pipe, NPT,
		/// flange and other fittings by label. Metric labels use a comma as decimal separator, so a
		/// lookup typed with a dot matches no label.
		/// </summary>
		public enum ThreadType : byte
		{
			[DescriptionAttribute("Специальный")]
			THREAD_SPECIAL = 0,
			[DescriptionAttribute("М12х1,5")]
			THREAD_M12x1_5 = 1,
			[DescriptionAttribute("М20х1,5")]
			THREAD_M20x1_5 = 2,
			[DescriptionAttribute("М24х1,5")]
			THREAD_M24x1_5 = 3,
			[DescriptionAttribute("М30х2")]
			THREAD_M30x1_5 = 4,
			[DescriptionAttribute("G1/8")]
			THREAD_G1_8 = 5,
			[DescriptionAttribute("G1/4")]
			THREAD_G1_4 = 6,
			[DescriptionAttribute("G3/8")]
			THREAD_G3_8 = 7,
			[DescriptionAttribute("G3/4")]
			THREAD_G3_4 = 8,
			[DescriptionAttribute("G1")]
			THREAD_G1 = 9,
			[DescriptionAttribute("G1_1/2")]
			THREAD_G1_1_2 = 10,
			[DescriptionAttribute("1/4 NPT")]
			THREAD_1_4_NPT = 11,
			[DescriptionAttribute("1/8 NPT")]
			THREAD_1_8_NPT = 12,
			[DescriptionAttribute("Фланец 1")]
			THREAD_FLANGE_1 = 13,
			[DescriptionAttribute("Фланец 2")]
			THREAD_FLANGE_2 = 14,
			[DescriptionAttribute("Фланец 3")]
			THREAD_FLANGE_3 = 15,
			[DescriptionAttribute("Фланец 4")]
			THREAD_FLANGE_4 = 16,
			[DescriptionAttribute("Фланец 5")]
			THREAD_FLANGE_5 = 17,
			[DescriptionAttribute("Clamp")]
			THREAD_CLAMP = 18,
			[DescriptionAttribute("RS DN25")]
			THREAD_RS_DN25 = 19,
			[DescriptionAttribute("RS DN40")]
			THREAD_RS_DN40 = 20,
			[DescriptionAttribute("RS DN50")]
			THREAD_RS_DN50 = 21
		}

		/// <summary>
		/// Pressure sensor codes run from 0 to 4, and 4 is labelled as no sensor present. Because
		/// absolute is code 0, it is also the value an unset field holds.
		/// </summary>
		public enum PressureSensorType : byte
		{
			[DescriptionAttribute("Абсолютное давление")]
			ST_ABSOLUTE = 0,
			[DescriptionAttribute("Избыточное давление")]
			ST_GAUGE = 1,
			[DescriptionAttribute("Избыточное давление c запаянной атмосферой")]
			ST_SEALED_GAUGE = 2,
			[DescriptionAttribute("Давление разности")]
			ST_DIFFERENTIAL = 3,
			[DescriptionAttribute("Сенсор отсутствует")]
			ST_NONE = 4
		}
		/// <summary>
		/// Only two ranges exist here. Codes 0 and 1 name the same current spans as the first two
		/// OutputType members, so for these two codes either table gives the same reading.
		/// </summary>
		public enum OutputRangeMode : byte
		{
			[DescriptionAttribute("4-20 mA")]
			OutputRange420 = 0,
			[DescriptionAttribute("0-5 mA")]
			OutputRange05 = 1
		}
		/// <summary>
		/// Output signal codes run from 0 to 17 without gaps. By label, 0 to 3 are current ranges,
		/// 4 to 15 voltage ranges, and 16 and 17 dual current ranges. The enum holds only codes;
		/// the numeric limits of each span exist nowhere but in the label text.
		/// </summary>
		public enum OutputType : byte
		{
			[DescriptionAttribute("4-20 мА")]
			SOURCE_420 = 0,
			[DescriptionAttribute("0-5 мА")]
			SOURCE_05 = 1,
			[DescriptionAttribute("0-10 мА")]
			SOURCE_010 = 2,
			[DescriptionAttribute("0-20 мА")]
			SOURCE_020 = 3,
			[DescriptionAttribute("0-1 В")]
			SOURCE_VOLTAGE01 = 4,
			[DescriptionAttribute("0-2 В")]
			SOURCE_VOLTAGE02 = 5,
			[DescriptionAttribute("0-5 В")]
			SOURCE_VOLTAGE05 = 6,
			[DescriptionAttribute("0.25-2.5 В")]
			SOURCE_VOLTAGE025_25 = 7,
			[DescriptionAttribute("0.25-4.5 В")]
			SOURCE_VOLTAGE025_45 = 8,
			[DescriptionAttribute("0.25-5 В")]
			SOURCE_VOLTAGE025_5 = 9,
			[DescriptionAttribute("0.4-2 В")]
			SOURCE_VOLTAGE04_2 = 10,
			[DescriptionAttribute("0.4-4.5 В")]
			SOURCE_VOLTAGE04_45 = 11,
			[DescriptionAttribute("1-4 В")]
			SOURCE_VOLTAGE1_4 = 12,
			[DescriptionAttribute("1-10 В")]
			SOURCE_VOLTAGE1_10 = 13,
			[DescriptionAttribute("0-10 В")]
			SOURCE_VOLTAGE0_10 = 14,
			[DescriptionAttribute("0.2-10 В")]
			SOURCE_VOLTAGE02_10 = 15,
			[DescriptionAttribute("4-20/0-5 мА")]
			SOURCE_420_05 = 16,
			[DescriptionAttribute("4-20/0-20 мА")]
			SOURCE_420_020 = 17
		}

		/// <summary>
		/// Codes 0 to 5 are transfer curves, 230 is the discrete (switch) output. 240 and 241 are the
		/// inverted forms, and 250 to 253 are the shared sentinel codes.
		/// </summary>
		public enum TransferFunction : byte
		{
			/// <summary>
			/// With Linear at 0, a zero byte and default(TransferFunction) both read as linear.
			/// </summary>
			[DescriptionAttribute("Линейная")]
			Linear = 0,
			[DescriptionAttribute("Корнеизвлекающая")]
			Sqrt = 1,
			[DescriptionAttribute("Корнеизвлекающая 3ей степени")]
			Sqrt3 = 2,
			[DescriptionAttribute("Корнеизвлекающая 5ой степени")]
			Sqrt5 = 3,
			[DescriptionAttribute("Особая зависимость")]
			SpecialCurve = 4,
			[DescriptionAttribute("Квадратичная")]
			Square = 5,
			[DescriptionAttribute("Дискретная")]
			Discrete = 230,
			[DescriptionAttribute("Обратная линейная")]
			InvertLinear = 240,
			[DescriptionAttribute("Обратная корнеизвлекающая")]
			InvertSqrt = 241,
			[DescriptionAttribute("Не использовано")]
			NotUsed = 250,
			[DescriptionAttribute("Нету")]
			None = 251,
			[DescriptionAttribute("Неизвестный")]
			Unknown = 252,
			[DescriptionAttribute("Специальный")]
			Special = 253,
			/// <summary>
			/// Codes 6 to 12 are declared after 253, but an enum value depends only on its
			/// initializer, not its position, so the byte codes are unaffected by this order.
			/// </summary>
			[Description("In 5 50 Root")]
			In_5_50_Root = 6,
			[Description("Deprecated")]
			Deprecated = 7,
			[Description("SQUARE LOW FLOW CUTOFF")]
			SQUARE_LOW_FLOW_CUTOFF = 8,
			[Description("SPECIAL LOW FLOW CUTOFF")]
			SPECIAL_LOW_FLOW_CUTOFF = 9,
			[Description("OnlyUpSqrt")]
			OnlyUpSqrt = 10,
			/// <summary>
			/// Cyrillic identifiers are legal C#. Name and label are the same text for this member
			/// and the next, so GetDescription and ToString agree for codes 11 and 12.
			/// </summary>
			[Description("Подключен")]
			Подключен = 11,
			[Description("Отключен")]
			Отключен = 12
		}

		/// <summary>
		/// Codes 0 and 1 switch the mode off and on by label; the only other codes are the shared
		/// 250 to 253 set.
		/// </summary>
		public enum LoopCurrentMode : byte
		{
			[DescriptionAttribute("Выключена")]
			Disabled = 0,
			[DescriptionAttribute("Включена")]
			Enabled = 1,
			[DescriptionAttribute("Не использовано")]
			NotUsed = 250,
			[DescriptionAttribute("Нету")]
			None = 251,
			[DescriptionAttribute("Неизвестный")]
			Unknown = 252,
			[DescriptionAttribute("Специальный")]
			Special = 253
		}

		/// <summary>
		/// Connection codes run from 0 to 29 without gaps, each labelled with a short Cyrillic
		/// letter code, some with a /К suffix. Every member has a label, so a lookup must pass that
		/// Cyrillic text; the Latin identifier never matches.
		/// </summary>
		public enum ConnectionType : byte
		{
			[DescriptionAttribute("Специальный")]
			CONNECTION_SPECIAL = 0,
			[DescriptionAttribute("И")]
			CONNECTION_I = 1,
			[DescriptionAttribute("Д")]
			CONNECTION_D = 2,
			[DescriptionAttribute("И1")]
			CONNECTION_I1 = 3,
			[DescriptionAttribute("И2")]
			CONNECTION_I2 = 4,
			[DescriptionAttribute("Е")]
			CONNECTION_E = 5,
			[DescriptionAttribute("К")]
			CONNECTION_K = 6,
			[DescriptionAttribute("ВР")]
			CONNECTION_BP = 7,
			[DescriptionAttribute("ВР1")]
			CONNECTION_BP1 = 8,
			[DescriptionAttribute("ВР2")]
			CONNECTION_BP2 = 9,
			[DescriptionAttribute("ВК")]
			CONNECTION_BK = 10,
			[DescriptionAttribute("ВМ")]
			CONNECTION_BM = 11,
			[DescriptionAttribute("D9")]
			CONNECTION_D9 = 12,
			[DescriptionAttribute("П")]
			CONNECTION_P = 13,
			[DescriptionAttribute("С")]
			CONNECTION_C = 14,
			[DescriptionAttribute("Clamp")]
			CONNECTION_CLAMP = 15,
			[DescriptionAttribute("Ф")]
			CONNECTION_F = 16,
			[DescriptionAttribute("ФР")]
			CONNECTION_FR = 17,
			[DescriptionAttribute("ФР/К")]
			CONNECTION_FRK = 18,
			[DescriptionAttribute("УФ")]
			CONNECTION_UF = 19,
			[DescriptionAttribute("УФ/К")]
			CONNECTION_UFK = 20,
			[DescriptionAttribute("РР")]
			CONNECTION_PP = 21,
			[DescriptionAttribute("РР/К")]
			CONNECTION_PPK = 22,
			[DescriptionAttribute("ПФР")]
			CONNECTION_PFR = 23,
			[DescriptionAttribute("ПФР/К")]
			CONNECTION_PFRK = 24,
			[DescriptionAttribute("СФР")]
			CONNECTION_CFR = 25,
			[DescriptionAttribute("СФР/К")]
			CONNECTION_CFRK = 26,
			[DescriptionAttribute("DRD")]
			CONNECTION_DRD = 27,
			[DescriptionAttribute("ГМ")]
			CONNECTION_GM = 28,
			[DescriptionAttribute("ГМ/К")]
			CONNECTION_GMK = 29
		}

		/// <summary>
		/// The High and Low labels state their current thresholds as text only; the enum stores
		/// nothing but the code. HigLog is declared last yet takes code 2, and HoldLast uses 239,
		/// so the named codes are 0, 1, 2, 239 and 250 to 253. Any other byte falls back to its
		/// digits in GetDescription.
		/// </summary>
		public enum AlarmLevel : byte
		{
			[DescriptionAttribute("Высокий, >21.0 мА")]
			High = 0,
			[DescriptionAttribute("Низкий, <3.8 мА")]
			Low = 1,
			[DescriptionAttribute("Удерживать последний")]
			HoldLast = 239,
			[DescriptionAttribute("Не использовано")]
			NotUsed = 250,
			[DescriptionAttribute("Нету")]
			None = 251,
			[DescriptionAttribute("Неизвестный")]
			Unknown = 252,
			[DescriptionAttribute("Специальный")]
			Special = 253,
			[Description("HigLog")]
			HigLog = 2
		}

		/// <summary>
		/// Response codes have gaps: 0, 2, 5, 6, 7, 16, 32 and 64. A byte such as 3 or 65 has no
		/// member, so GetDescription returns "3" or "65". The type is not marked [Flags], so
		/// ToString never splits a value into several names either.
		/// </summary>
		public enum CommandError : byte
		{
			[DescriptionAttribute("Ошибки отсутствуют")]
			Error_NoError = 0,
			[DescriptionAttribute("Неверные данные в запросе")]
			Error_InvalidSelection = 2,
			[DescriptionAttribute("Передано данных меньше необходимого")]
			Error_ToFewDataBytes = 5,
			[DescriptionAttribute("Ошибка специфичная для устройства")]
			Error_TransmitterSpecific = 6,
			[DescriptionAttribute("Устройство защищено от записи")]
			Error_InWriteProtectMode = 7,
			[DescriptionAttribute("Доступ запрещен")]
			Error_AccesDenied = 16,
			[DescriptionAttribute("Устройство занято")]
			Error_Busy = 32,
			[DescriptionAttribute("Данная команда не реализована")]
			Error_NotImplemented = 64
		}
		/// <summary>
		/// Communication error.
		/// </summary>
		[Flags]
		public enum CommunicationErrorFlags : byte
		{
			/// <summary>
			/// With [Flags], ToString names each set bit, so 0x88 gives "Error_Presence,
			/// Error_LongitudalParity". No single member has that name, so GetDescription returns
			/// this joined text rather than a label. Bits 0x04 and 0x01 have no member, and a value
			/// with either of them set prints as digits: 0x84 gives "132".
			/// </summary>
			[DescriptionAttribute("Ошибка присутствует")]
			Error_Presence = 0x80,
			[DescriptionAttribute("Ошибка вертикальной четности")]
			Error_VerticalParity = 0x40,
			[DescriptionAttribute("Ошибка перезаписи данных")]
			Error_Overrun = 0x20,
			[DescriptionAttribute("Ошибка кадра")]
			Error_Framing = 0x10,
			[DescriptionAttribute("Ошибка контрольной суммы")]
			Error_LongitudalParity = 0x8,
			[DescriptionAttribute("Ошибка переполнения буфера")]
			Error_BufferOverflow = 0x2,
			/// <summary>
			/// Under [Flags] a zero value prints as this member's name, so an error-free byte gets
			/// its label instead of "0".
			/// </summary>
			[DescriptionAttribute("Ошибки отсутствуют")]
			None = 0x0,

		}

		/// <summary>
		/// Backed by short rather than byte, although every code here is at most 247. Each
		/// identifier is C followed by the three-digit command number, and its value equals that
		/// number. Casting a command number to this type therefore gives its label when a member
		/// exists; numbers without one, such as 4 or 5, fall back to digits.
		/// </summary>
		public enum CommandDescription : short
		{
			[DescriptionAttribute("Считать уникальный идентификатор")]
			C000 = 0,
			[DescriptionAttribute("Считать значение первичной величины")]
			C001 = 1,
			[DescriptionAttribute("Считать значение тока и процент диапазона первичной величины")]
			C002 = 2,
			[DescriptionAttribute("Считать ток и значения 4-х переменных")]
			C003 = 3,
			[DescriptionAttribute("Записать адресс опроса")]
			C006 = 6,
			[DescriptionAttribute("Считать параметры токовой петли")]
			C007 = 7,
			[DescriptionAttribute("Считать значения переменных со статусом")]
			C009 = 9,
			[DescriptionAttribute("Считать сообщение")]
			C012 = 12,
			/// <summary>
			/// This label and the one for C018 differ only by the space after the comma.
			/// Exact-match lookup tells them apart, so each maps back to its own command.
			/// </summary>
			[DescriptionAttribute("Считать тэг,описание и дату")]
			C013 = 13,
			[DescriptionAttribute("Считать информацию и сенсоре первичной величины")]
			C014 = 14,
			[DescriptionAttribute("Считать информацию об устройстве")]
			C015 = 15,
			[DescriptionAttribute("Считать номер сборки")]
			C016 = 16,
			[DescriptionAttribute("Записать сообщение")]
			C017 = 17,
			[DescriptionAttribute("Считать тэг, описание и дату")]
			C018 = 18,
			[DescriptionAttribute("Записать номер сборки")]
			C019 = 19,
			[DescriptionAttribute("Считать длинный тэг")]
			C020 = 20,
			[DescriptionAttribute("Считать уникальный идентификатор привязанный к длинному тэгу")]
			C021 = 21,
			[DescriptionAttribute("Записать длинный тэг")]
			C022 = 22,
			[DescriptionAttribute("Сбросить флаг измененной конфигурации")]
			C038 = 38,
			[DescriptionAttribute("Считать дополнитеные статусы работы устройства")]
			C048 = 48,
			/// <summary>
			/// Members are not in numeric order here: C034 and C035 follow C048. This changes
			/// nothing, because each value comes from its own initializer.
			/// </summary>
			[DescriptionAttribute("Записать значение величины демпфирования")]
			C034 = 34,
			[DescriptionAttribute("Записать диапазон измерения первичной величины")]
			C035 = 35,
			[DescriptionAttribute("Установить значение аналогового выхода в фиксированное положение")]
			C040 = 40,
			[DescriptionAttribute("Выполнить самотестирование")]
			C041 = 41,
			[DescriptionAttribute("Выполнить перезагрузку устройства")]
			C042 = 42,
			[DescriptionAttribute("Записать значение СИ первичной величины")]
			C044 = 44,
			[DescriptionAttribute("Записать тип выходной ф-ции")]
			C047 = 47,
			[DescriptionAttribute("Записать серийный номер сенсора PV")]
			C049 = 49,
			[DescriptionAttribute("Считать соответствие переменных")]
			C050 = 50,
			[DescriptionAttribute("Записать соответствие переменных")]
			C051 = 51,
			[DescriptionAttribute("Установить переменную в ноль")]
			C052 = 52,
			[DescriptionAttribute("Записать кол-во преамбул в ответе")]
			C059 = 59,
			[DescriptionAttribute("Уровень ошибки токового сигнала")]
			C100 = 100,
			[DescriptionAttribute("Записать период Burst-режима")]
			C103 = 103,
			[DescriptionAttribute("Записать значение триггера Burst-режима")]
			C104 = 104,
			[DescriptionAttribute("Считать параметры работы Burst-режима")]
			C105 = 105,
			[DescriptionAttribute("Тип чувствительного элемента")]
			C200 = 200,
			[DescriptionAttribute("Считать параметры корнеизвлекающей хар-ки выхода")]
			C201 = 201,
			[DescriptionAttribute("Подстройка ноля сенсора")]
			C202 = 202,
			[DescriptionAttribute("Подстройка шкалы сенсора")]
			C203 = 203,
			[DescriptionAttribute("Считать значение сенсора без подстройки")]
			C204 = 204,
			[DescriptionAttribute("Сброс подстройки сенсора")]
			C205 = 205,
			[DescriptionAttribute("Сброс на заводские установки")]
			C206 = 206,
			[DescriptionAttribute("Записать уровень аналогового выхода при ошибке работы устройства")]
			C207 = 207,
			[DescriptionAttribute("Записать значение аналогового выхода при высоком уровне ошибки")]
			C208 = 208,
			[DescriptionAttribute("Считать дополнительную информацию об устройстве")]
			C210 = 210,
			[DescriptionAttribute("Считать параметры защиты от изменения конфигурации")]
			C212 = 212,
			[DescriptionAttribute("Записать параметры защиты от изменения конфигурации")]
			C213 = 213,
			[DescriptionAttribute("Считать параметры работы сенсора")]
			C214 = 214,
			[DescriptionAttribute("Записать параметры работы сенсора")]
			C215 = 215,
			[DescriptionAttribute("Считать параметры КВД")]
			C216 = 216,
			[DescriptionAttribute("Записать параметры КВД")]
			C217 = 217,
			[DescriptionAttribute("Установить параметры работы компенсации ХС ТП")]
			C218 = 218,
			[DescriptionAttribute("Считать настроенный тип чувствительного элемента")]
			C219 = 219,
			[DescriptionAttribute("Записать тип чувствительного элемента")]
			C220 = 220,
			[DescriptionAttribute("Записать параметры корнеизвлекающей хар-ки выхода")]
			C221 = 221,
			[DescriptionAttribute("Считать условия выставления статуса неисправности от сенсора")]
			C222 = 222,
			[DescriptionAttribute("Записать условия выставления статуса неисправности от сенсора")]
			C223 = 223,
			[DescriptionAttribute("Записать диапазон измерения в принудительном режиме")]
			C224 = 224,
			[DescriptionAttribute("Считать значение фильтра токовой петли")]
			C225 = 225,
			[DescriptionAttribute("Записать значение фильтра токовой петли")]
			C226 = 226,
			[DescriptionAttribute("Считать значения пикового декектора")]
			C227 = 227,
			[DescriptionAttribute("Сбросить значения пикового декектора")]
			C228 = 228,
			[DescriptionAttribute("Установить значение симуляции PV")]
			C229 = 229,
			[DescriptionAttribute("Считать параметры масштабирования")]
			C232 = 232,
			[DescriptionAttribute("Записать параметры масштабирования")]
			C233 = 233,
			[DescriptionAttribute("Считать параметры коррекции плотности")]
			C234 = 234,
			[DescriptionAttribute("Записать параметры коррекции плотности")]
			C235 = 235,
			[DescriptionAttribute("Считать параметры работы дополнительного сенсора")]
			C236 = 236,
			[DescriptionAttribute("Установить значение симуляции SV")]
			C237 = 237,
			[DescriptionAttribute("Считать параметры подстроечного резистора")]
			C246 = 246,
			[DescriptionAttribute("Записать параметры подстроечного резистора")]
			C247 = 247
		}

		/// <summary>
		/// Codes run from 243 to 250 without gaps. A byte below 243 has no member here and shows as
		/// its digits.
		/// </summary>
		public enum DeviceVariable : byte
		{
			[Description("Время жизни батареии")]
			BATERY_LIFE = 243,
			[Description("Процент диапазона")]
			PERCENT_RANGE = 244,
			[Description("Значение тока")]
			LOOP_CURRENT = 245,
			[Description("PV")]
			PV = 246,
			[Description("SV")]
			SV = 247,
			[Description("TV")]
			TV = 248,
			[Description("QV")]
			QV = 249,
			[Description("Not used")]
			NOT_USED = 250
		}

		public enum DeviceVariableCommand : byte
		{
			/// <summary>
			/// Two codes: 0 labelled normal and 1 labelled fixed value.
			/// </summary>
			[Description("Normal")]
			Normal = 0,
			[Description("Fixed Value")]
			FixedValue = 1
		}

		/// <summary>
		/// The command 48 response device status.
		/// Common table-17 device status
		/// </summary>
		public enum DeviceStatusFlags : byte
		{
			/// <summary>
			/// There is one member per bit, but the type lacks [Flags]. A byte with several bits
			/// set, such as 0x50 for more status available plus configuration changed, prints as
			/// "80", and GetDescription returns "80". Code that needs each set bit has to test the
			/// members one by one with a bitwise AND.
			/// </summary>
			[Description("OK")]
			OK = 0x00,
			[DescriptionAttribute("Первичная величина за пределами измерений")]
			PrimaryVariableOutOfLimits = 0x01,
			[DescriptionAttribute("Одна из вторичных величин за пределами измерений")]
			NonPrimaryVariableOutOfLimits = 0x02,
			[DescriptionAttribute("Аналоговый выход в насыщении")]
			PrimaryVariableAnalogOutputSaturated = 0x04,
			[DescriptionAttribute("Аналоговый выход в фиксированном значении")]
			PrimaryVariableAnalogOutputFixed = 0x08,
			[DescriptionAttribute("Доступны дополнительные статусы работы")]
			MoreStatusAvailable = 0x10,
			[DescriptionAttribute("Холодный старт")]
			ColdStart = 0x20,
			[DescriptionAttribute("Конфигурация изменена")]
			ConfigurationChanged = 0x40,
			[DescriptionAttribute("Устройство неисправно")]
			FieldDeviceMalfunction = 0x80
		}

		//The following manufacturers code are assigned:
		//*http://www.hartcomm.org/protocol/applications/MfrCodes.pdf*
		/// <summary>
		/// Manufacturer code, used to identity of a Manufacturer.
		/// Уникальные идентификаторы производителей
		/// </summary>
		/// <remarks>
		/// <!--
		/// Описание:		Manufacturer code, used to identity of a Manufacturer.
		/// -->
		/// </remarks>
		public enum ManufactorID
		{
			/// <summary>
			/// Backed by int because codes reach 31076. Two ranges appear: codes up to 255, then
			/// codes from 0x6000 upward, written first in hex and later in decimal; 0x6069 is
			/// 24681. Many labels repeat, such as the sixteen expansion entries 224 to 239 and the
			/// nine undefined entries 240 to 248, so a lookup by one of those labels returns only
			/// the first member the loop reaches.
			/// </summary>
			[Description("Unknown")]
			UNKNOWN = 0,
			[Description("Acromag")]
			Acromag = 1,
			[Description("Allen Bradley")]
			AllenBradley = 2,
			[Description("Ametek")]
			Ametek = 3,
			[Description("AnalogDevices")]
			AnalogDevices = 4,
			[Description("ABB")]
			ABB = 5,
			[Description("Beckman")]
			Beckman = 6,
			[Description("Bell Microsensor")]
			BellMicrosensor = 7,
			[Description("Bourns")]
			Bourns = 8,
			[Description("Bristol Babcock")]
			BristolBabcock = 9,
			[Description("Brooks Instrument")]
			BrooksInstrument = 10,
			[Description("Chessell")]
			Chessell = 11,
			[Description("Combustion Engineering")]
			CombustionEngineering = 12,
			[Description("Daniel Industries")]
			DanielIndustries = 13,
			[Description("Delta")]
			Delta = 14,
			[Description("Dieterich Standard")]
			DieterichStandard = 15,
			[Description("Dohrmann")]
			Dohrmann = 16,
			[Description("Endress+Hauser")]
			EndressHauser = 17,
			[Description("ABB – Bailey Fischer and Porter")]
			ABB_BaileyFischerAndPorter = 18,
			[Description("Fisher Controls Intl LLC")]
			FisherControlsIntlLLC = 19,
			[Description("Schneider Electric Systems USA, Inc.")]
			SchneiderElectricSystemsUSAInc = 20,
			[Description("Fuji")]
			Fuji = 21,
			[Description("ABB – Hartmann & Braun")]
			ABBHartmannAndBraun = 22,
			[Description("Honeywell")]
			Honeywell = 23,
			[Description("ITT Barton")]
			ITTBarton = 24,
			[Description("Thermo Measure Tech")]
			ThermoMeasureTech = 25,
			/// <summary>
			/// This label repeats the one at code 5, so a lookup by it returns only one of the two
			/// codes.
			/// </summary>
			[Description("ABB")]
			ABB2 = 26,
			[Description("Leeds & Northrup")]
			LeedsAndNorthrup = 27,
			[Description("Leslie")]
			Leslie = 28,
			[Description("M-System Co.")]
			M_SystemCo = 29,
			[Description("Measurex")]
			Measurex = 30,
			[Description("Micro Motion")]
			MicroMotion = 31,
			[Description("Moore Industries")]
			MooreIndustries = 32,
			[Description("PRIME Measurement Products")]
			PRIMEMeasurementProducts = 33,
			[Description("Ohkura Electric")]
			OhkuraElectric = 34,
			[Description("Paine")]
			Paine = 35,
			[Description("Rochester Instrument Systems")]
			RochesterInstrumentSystems = 36,
			[Description("Ronan")]
			Ronan = 37,
			[Description("Rosemount")]
			Rosemount = 38,
			[Description("Peek Measurement")]
			PeekMeasurement = 39,
			[Description("Actaris Neptune")]
			ActarisNeptune = 40,
			[Description("Sensall")]
			Sensall = 41,
			[Description("Siemens")]
			Siemens = 42,
			[Description("Weed")]
			Weed = 43,
			[Description("Toshiba")]
			Toshiba = 44,
			[Description("Transmation")]
			Transmation = 45,
			[Description("Rosemount Analytic")]
			RosemountAnalytic = 46,
			[Description("Metso Flow Control Inc")]
			MetsoFlowControlInc = 47,
			[Description("Flowserve")]
			Flowserve = 48,
			/// <summary>
			/// Code 49 has no member, so a 49 read from a device shows as its digits.
			/// </summary>
			[Description("Viatran")]
			Viatran = 50,
			[Description("Delta/Weed")]
			DeltaWeed = 51,
			[Description("Westinghouse")]
			Westinghouse = 52,
			[Description("Xomox")]
			Xomox = 53,
			[Description("Azbil Corporation")]
			AzbilCorporation = 54,
			[Description("Yokogawa")]
			Yokogawa = 55,
			[Description("Nuovo Pignone")]
			NuovoPignone = 56,
			[Description("Promac")]
			Promac = 57,
			[Description("Exac Corporation")]
			ExacCorporation = 58,
			[Description("Mobrey")]
			Mobrey = 59,
			[Description("Arcom Control Systems")]
			ArcomControlSystems = 60,
			[Description("Princo")]
			Princo = 61,
			[Description("Smar")]
			Smar = 62,
			[Description("Schneider Electric Systems USA, Inc.")]
			SchneiderElectricSystemsUSAInc2 = 63,
			[Description("Measurement Technology")]
			MeasurementTechnology = 64,
			[Description("Applied System Technologies")]
			AppliedSystemTechnologies = 65,
			[Description("Samson")]
			Samson = 66,
			[Description("Sparling Instruments")]
			SparlingInstruments = 67,
			[Description("Fireye")]
			Fireye = 68,
			[Description("Krohne")]
			Krohne = 69,
			[Description("Betz")]
			Betz = 70,
			[Description("Druck")]
			Druck = 71,
			[Description("SOR")]
			SOR = 72,
			[Description("Elcon Instruments")]
			ElconInstruments = 73,
			[Description("Spirax Sarco")]
			SpiraxSarco = 74,
			[Description("Termiflex Corporation")]
			TermiflexCorporation = 75,
			[Description("VAF Instruments")]
			VAFInstruments = 76,
			[Description("Westlock Controls")]
			WestlockControls = 77,
			[Description("AMETEK Drexelbrook")]
			AMETEKDrexelbrook = 78,
			[Description("Rosemount Tank Radar")]
			RosemountTankRadar = 79,
			[Description("ABB - K-TEK")]
			ABB_K_TEK = 80,
			[Description("Sensidyne, Inc")]
			Sensidyne_Inc = 81,
			[Description("Draeger")]
			Draeger = 82,
			[Description("Raytek")]
			Raytek = 83,
			[Description("Siemens Milltronics PI")]
			SiemensMilltronicsPI = 84,
			[Description("BTG")]
			BTG = 85,
			[Description("Magnetrol")]
			Magnetrol = 86,
			[Description("Metso Flow Control Inc")]
			MetsoFlowControlInc2 = 87,
			[Description("Siemens Milltronics PI")]
			SiemensMilltronicsPI2 = 88,
			[Description("HELIOS")]
			HELIOS = 89,
			[Description("Anderson Instrument Company")]
			AndersonInstrumentCompany = 90,
			[Description("INOR")]
			INOR = 91,
			[Description("ROBERTSHAW")]
			ROBERTSHAW = 92,
			[Description("PEPPERL+FUCHS")]
			PEPPERL_FUCHS = 93,
			[Description("ACCUTECH")]
			ACCUTECH = 94,
			[Description("Flow Measurement, Inc.")]
			FlowMeasurementInc = 95,
			[Description("Baumer")]
			Baumer = 96,
			[Description("Knick")]
			Knick = 97,
			[Description("VEGA Grieshaber KG")]
			VEGAGrieshaberKG = 98,
			[Description("MTS Systems Corp.")]
			MTSSystemsCorp = 99,
			[Description("Oval")]
			Oval = 100,
			[Description("GE Masoneilan")]
			GEMasoneilan = 101,
			[Description("BESTA")]
			BESTA = 102,
			[Description("Ohmart")]
			Ohmart = 103,
			[Description("Harold Beck and Sons, Inc.")]
			HaroldBeckAndSonsInc = 104,
			[Description("rittmeyer instrumentation")]
			rittmeyerInstrumentation = 105,
			[Description("Rossel Messtechnik")]
			RosselMesstechnik = 106,
			[Description("WIKA")]
			WIKA = 107,
			[Description("Bopp & Reuther Messtechnik")]
			BoppAndReutherMesstechnik = 108,
			[Description("PR Electronics")]
			PRElectronics = 109,
			[Description("RotorkProcessControls")]
			RotorkProcessControls = 110,
			[Description("Valcom s.r.l.")]
			ValcomSRL = 111,
			[Description("US ELECTRIC MOTORS")]
			USELECTRICMOTORS = 112,
			[Description("Apparatebau Hundsbach")]
			ApparatebauHundsbach = 113,
			[Description("Dynisco")]
			Dynisco = 114,
			[Description("TERRANOVA")]
			TERRANOVA = 115,
			[Description("Direct Measurement")]
			DirectMeasurement = 116,
			[Description("Klay Instruments")]
			KlayInstruments = 117,
			[Description("CiDRA CORP.")]
			CiDRACORP = 118,
			[Description("MMG Automatiky DTR")]
			MMGAutomatikyDTR = 119,
			[Description("Buerkert Fluid Control Systems")]
			BuerkertFluidControlSystems = 120,
			[Description("Venture Measurement")]
			VentureMeasurement = 121,
			[Description("PONDUS INSTRUMENTS")]
			PONDUSINSTRUMENTS = 122,
			[Description("ZAP S.A. Ostrow Wielkopolski")]
			ZAP_Ostrow_Wielkopolski = 123,
			[Description("GLI")]
			GLI = 124,
			[Description("Fisher-Rosemount Performance Technologies")]
			FisherRosemountPerformanceTechnologies = 125,
			[Description("Paper Machine Components")]
			PaperMachineComponents = 126,
			[Description("LABOM")]
			LABOM = 127,
			[Description("Danfoss")]
			Danfoss = 128,
			[Description("Turbo")]
			Turbo = 129,
			[Description("TOKYO KEISO")]
			TOKYOKEISO = 130,
			[Description("SMC")]
			SMC = 131,
			[Description("Status Instruments")]
			StatusInstruments = 132,
			[Description("Huakong")]
			Huakong = 133,
			[Description("Autrol by DUON System Co., Ltd.")]
			AutrolByDUONSystemCoLtd = 134,
			[Description("Vortek Instruments, LLC")]
			VortekInstrumentsLLC = 135,
			[Description("AG Crosby")]
			AGCrosby = 136,
			[Description("Action Instruments")]
			ActionInstruments = 137,
			[Description("Keystone Controls")]
			KeystoneControls = 138,
			[Description("Thermo Electric Co.")]
			ThermoElectricCo = 139,
			[Description("ISE-Magtech")]
			ISE_Magtech = 140,
			[Description("Rueger")]
			Rueger = 141,
			[Description("Mettler Toledo")]
			MettlerToledo = 142,
			[Description("Det-Tronics")]
			Det_Tronics = 143,
			[Description("Thermo Measure Tech")]
			ThermoMeasureTech2 = 144,
			[Description("DeZURIK")]
			DeZURIK = 145,
			[Description("Phase Dynamics")]
			PhaseDynamics = 146,
			[Description("WELLTECH SHANGHAI")]
			WELLTECHSHANGHAI = 147,
			[Description("ENRAF")]
			ENRAF = 148,
			/// <summary>
			/// The label starts with a digit, which an identifier can't, so the identifier spells
			/// it differently; lookups must use the label.
			/// </summary>
			[Description("4tech ASA")]
			FourtechASA = 149,
			[Description("Brandt Instruments")]
			BrandtInstruments = 150,
			[Description("Nivelco")]
			Nivelco = 151,
			[Description("Camille Bauer")]
			CamilleBauer = 152,
			[Description("Metran")]
			Metran = 153,
			[Description("Milton Roy Co")]
			MiltonRoyCo = 154,
			[Description("PMV")]
			PMV = 155,
			[Description("Turck")]
			Turck = 156,
			[Description("Panametrics")]
			Panametrics = 157,
			[Description("R. Stahl")]
			RStahl = 158,
			[Description("Analytical Technology Inc.")]
			AnalyticalTechnologyInc = 159,
			[Description("FINT")]
			FINT = 160,
			[Description("BERTHOLD")]
			BERTHOLD = 161,
			[Description("InterCorr")]
			InterCorr = 162,
			[Description("China BRICONTE Co. Ltd.")]
			ChinaBRICONTECoLtd = 163,
			[Description("Electron Machine")]
			ElectronMachine = 164,
			[Description("Sierra Instruments")]
			SierraInstruments = 165,
			[Description("Fluid Components")]
			FluidComponents = 166,
			[Description("Solid AT")]
			SolidAT = 167,
			[Description("Meriam Instrument")]
			MeriamInstrument = 168,
			[Description("Invensys")]
			Invensys = 169,
			[Description("S-Products")]
			SProducts = 170,
			[Description("CRANE")]
			CRANE = 171,
			[Description("Micro Matic Instrument A/S")]
			MicroMaticInstrumentAS = 172,
			[Description("J-Tec Associates")]
			JTecAssociates = 173,
			[Description("TRACERCO")]
			TRACERCO = 174,
			[Description("AGAR")]
			AGAR = 175,
			[Description("Phoenix Contact")]
			PhoenixContact = 176,
			[Description("Andean Instruments")]
			AndeanInstruments = 177,
			[Description("Amer. Level Instr.")]
			AmerLevelInstr = 178,
			[Description("Hawk")]
			Hawk = 179,
			[Description("Rotork YTC")]
			RotorkYTC = 180,
			[Description("Pyromation Inc.")]
			PyromationInc = 181,
			[Description("Satron Instruments")]
			SatronInstruments = 182,
			[Description("BIFFI")]
			BIFFI = 183,
			[Description("Shanghai Automation Instrumentation Co.,Ltd.")]
			ShanghaiAutomationInstrumentationCoLtd = 184,
			[Description("BD Sensors")]
			BDSensors = 185,
			[Description("Andean Instruments")]
			AndeanInstruments2 = 186,
			[Description("Kemotron")]
			Kemotron = 187,
			[Description("APLISENS")]
			APLISENS = 188,
			[Description("Badger Meter")]
			BadgerMeter = 189,
			[Description("HIMA")]
			HIMA = 190,
			[Description("GP:50")]
			GP50 = 191,
			[Description("Kongsberg Maritime")]
			KongsbergMaritime = 192,
			[Description("ASA S.p.A.")]
			ASASpA = 193,
			[Description("Hengesbach")]
			Hengesbach = 194,
			[Description("Lanlian Instruments")]
			LanlianInstruments = 195,
			[Description("Spectrum Controls")]
			SpectrumControls = 196,
			[Description("Kajaani Process Measurements")]
			KajaaniProcessMeasurements = 197,
			[Description("FAFNIR")]
			FAFNIR = 198,
			[Description("SICK Engineering GmbH")]
			SICKEngineeringGmbH = 199,
			[Description("JSP Nova Paka")]
			JSPNovaPaka = 200,
			[Description("MESACON")]
			MESACON = 201,
			[Description("SpiraxSarcoSRL")]
			SpiraxSarcoSRL = 202,
			[Description("L&J TECHNOLOGIES")]
			LJTECHNOLOGIES = 203,
			[Description("Tecfluid S.A.")]
			TecfluidSA = 204,
			[Description("Sailsors Instruments")]
			SailsorsInstruments = 205,
			[Description("Roost")]
			Roost = 206,
			[Description("KOSO")]
			KOSO = 207,
			[Description("MJK")]
			MJK = 208,
			[Description("GE Energy")]
			GEEnergy = 209,
			[Description("Honeywell Analytics")]
			HoneywellAnalytics = 210,
			[Description("HEINRICHS")]
			HEINRICHS = 211,
			[Description("SIC")]
			SIC = 212,
			[Description("HACH LANGE GmbH")]
			HACHLANGEGmbH = 213,
			[Description("Exalon Instruments")]
			ExalonInstruments = 214,
			[Description("FAURE HERMAN")]
			FAUREHERMAN = 215,
			[Description("STI S.r.l.")]
			STISrl = 216,
			[Description("Manometr-Kharkiv")]
			Manometr_Kharkiv = 217,
			[Description("Dalian-Instruments")]
			DalianInstruments = 218,
			[Description("Spectrex")]
			Spectrex = 219,
			[Description("SIPAI Instruments")]
			SIPAIInstruments = 220,
			[Description("Advanced Flow")]
			AdvancedFlow = 221,
			[Description("Rexa")]
			Rexa = 222,
			[Description("General Monitors by MSA")]
			GeneralMonitorsbyMSA = 223,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion = 224,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion2 = 225,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion3 = 226,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion4 = 227,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion5 = 228,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion6 = 229,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion7 = 230,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion8 = 231,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion9 = 232,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion10 = 233,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion11 = 234,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion12 = 235,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion13 = 236,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion14 = 237,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion15 = 238,
			[Description("Manufacturer Expansion")]
			ManufacturerExpansion16 = 239,
			[Description("Undefined")]
			Undefined = 240,
			[Description("Undefined")]
			Undefined2 = 241,
			[Description("Undefined")]
			Undefined3 = 242,
			[Description("Undefined")]
			Undefined4 = 243,
			[Description("Undefined")]
			Undefined5 = 244,
			[Description("Undefined")]
			Undefined6 = 245,
			[Description("Undefined")]
			Undefined7 = 246,
			[Description("Undefined")]
			Undefined8 = 247,
			[Description("Undefined")]
			Undefined9 = 248,
			[Description("FieldComm Group")]
			FieldCommGroup = 249,
			/// <summary>
			/// Codes 250 to 255, except 253, share one label, so they can't be told apart by label
			/// and only one of them is found by lookup.
			/// </summary>
			[Description("Reserved")]
			Reserved = 250,
			[Description("Reserved")]
			Reserved1 = 251,
			[Description("Reserved")]
			Reserved2 = 252,
			/// <summary>
			/// 253 carries the same label as PrivateLabelDistributer.Special and as the member at
			/// 24754 in this table. A lookup by that label returns whichever of 253 and 24754 the
			/// loop reaches first.
			/// </summary>
			[Description("Sample Devices")]
			PointLLC_H5 = 253,
			[Description("Reserved")]
			Reserved4 = 254,
			[Description("Reserved")]
			Reserved5 = 255,
			/// <summary>
			/// The wider codes begin here at 0x6000. None of them fits in a byte, so a value kept
			/// in a single byte can hold only the codes up to 255.
			/// </summary>
			[Description("ExSaf")]
			ExSaf = 0x6000,
			[Description("SEOJIN INSTECH")]
			SEOJININSTECH = 0x6001,
			[Description("TASI FLOW")]
			TASIFLOW = 0x6002,
			[Description("Power-Genex Ltd.")]
			PowerGenexLtd = 0x6003,
			[Description("APM")]
			APM = 0x6004,
			[Description("BIFOLD ORANGE")]
			BIFOLDORANGE = 0x6005,
			[Description("BARTEC")]
			BARTEC = 0x6006,
			[Description("Detcon")]
			Detcon = 0x6007,
			[Description("MSA")]
			MSA = 0x6008,
			[Description("METROVAL")]
			METROVAL = 0x6009,
			[Description("Etalon Rus")]
			EtalonRus = 0x600A,
			[Description("JOGLER")]
			JOGLER = 0x600B,
			[Description("KSB")]
			KSB = 0x600C,
			[Description("Richter CT")]
			RichterCT = 0x600D,
			[Description("NET SAFETY")]
			NETSAFETY = 0x600E,
			[Description("SECanada")]
			SECanada = 0x600F,
			[Description("SUPCON")]
			SUPCON = 0x6010,
			[Description("DKK - TOA")]
			DKKTOA = 0x6011,
			[Description("Dwyer Instruments, Inc.")]
			DwyerInstrumentsInc = 0x6012,
			[Description("FineTek")]
			FineTek = 0x6013,
			[Description("TopWorx Inc.")]
			TopWorxInc = 0x6014,
			[Description("HOFFER FLOW CNTRLS")]
			HOFFERFLOWCNTRLS = 0x6015,
			[Description("DUST NETWORKS")]
			DUSTNETWORKS = 0x6016,
			[Description("Forbes Marshall")]
			ForbesMarshall = 0x6017,
			[Description("All Measures, Ltd")]
			AllMeasuresLtd = 0x6018,
			[Description("Pepperl+Fuchs")]
			PepperlFuchs = 0x6019,
			[Description("CSI")]
			CSI = 0x601A,
			[Description("TC Fluid Control")]
			TCFluidControl = 0x601B,
			[Description("Rohrback Cosasco")]
			RohrbackCosasco = 0x601C,
			[Description("AirSprite")]
			AirSprite = 0x601D,
			[Description("Microcyber Corporation")]
			MicrocyberCorporation = 0x601E,
			[Description("TIG")]
			TIG = 0x601F,
			[Description("ifm prover Gmbh")]
			ifmproverGmbh = 0x6020,
			[Description("FLEXIM")]
			FLEXIM = 0x6021,
			[Description("TOKYO KEIKI INC")]
			TOKYOKEIKIINC = 0x6022,
			[Description("SBEM")]
			SBEM = 0x6023,
			[Description("SkoFlo Industries, Inc.")]
			SkoFloIndustriesInc = 0x6024,
			[Description("StoneL Corporation")]
			StoneLCorporation = 0x6025,
			[Description("EUREKA FLOW")]
			EUREKAFLOW = 0x6026,
			[Description("BEKA associates")]
			BEKAassociates = 0x6027,
			[Description("CAPSTAR AUTOMATION")]
			CAPSTARAUTOMATION = 0x6028,
			[Description("Pulsar")]
			Pulsar = 0x6029,
			[Description("LLC SPE ELEMER")]
			LLCSPEELEMER = 0x602A,
			[Description("Soft Tech Group")]
			SoftTechGroup = 0x602B,
			[Description("FUJIAN WIDEPLUS PRECISION INSTRUMENTS CO., LTD")]
			FUJIAN_WIDEPLUS_PRECISION_INSTRUMENTS_COLTD = 0x602C,
			[Description("ENOTEC GmbH")]
			ENOTECGmbH = 0x602D,
			[Description("Val Controls A/S")]
			ValControlsAS = 0x602E,
			[Description("Kurz Instruments")]
			KurzInstruments = 0x602F,
			[Description("E-Senza Technologies")]
			E_SenzaTechnologies = 0x6030,
			[Description("Crowcon")]
			Crowcon = 0x6031,
			[Description("GEORGIN")]
			GEORGIN = 0x6032,
			[Description("Eldridge Products")]
			EldridgeProducts = 0x6033,
			[Description("DDTOP")]
			DDTOP = 0x6034,
			[Description("KSR Kuebler")]
			KSRKuebler = 0x6035,
			[Description("Armstrong Intl")]
			ArmstrongIntl = 0x6036,
			[Description("Hitachi High-Tech")]
			HitachiHighTech = 0x6037,
			[Description("AMFLOW")]
			AMFLOW = 0x6038,
			[Description("Fluidwell")]
			Fluidwell = 0x6039,
			[Description("Mecon")]
			Mecon = 0x603A,
			[Description("Fox Thermal Inst.")]
			FoxThermalInst = 0x603B,
			[Description("EJMConsulting")]
			EJMConsulting = 0x603C,
			[Description("Anton Paar")]
			AntonPaar = 0x603D,
			[Description("Dinel, s.r.o.")]
			DinelSRO = 0x603E,
			[Description("Simtronics ASA")]
			SimtronicsASA = 0x603F,
			[Description("INTEC")]
			INTEC = 0x6040,
			[Description("Softing")]
			Softing = 0x6041,
			[Description("Fire Sentry Corp")]
			FireSentryCorp = 0x6042,
			[Description("FUTURE INSTRUMENT")]
			FUTUREINSTRUMENT = 0x6043,
			[Description("MOTOYAMA")]
			MOTOYAMA = 0x6044,
			[Description("ifak system")]
			ifakSystem = 0x6045,
			[Description("MORGAN KOREA")]
			MORGANKOREA = 0x6046,
			[Description("AWIATECH")]
			AWIATECH = 0x6047,
			[Description("Chentronics")]
			Chentronics = 0x6048,
			[Description("United Electric")]
			UnitedElectric = 0x6049,
			[Description("Shanghai Sinoto Instrument Co., Ltd")]
			ShanghaiSinotoInstrumentCoLtd = 0x604A,
			[Description("MATSUSHIMA")]
			MATSUSHIMA = 0x604B,
			[Description("Westcontrol AS")]
			WestcontrolAS = 0x604C,
			[Description("Oldham")]
			Oldham = 0x604D,
			[Description("WooriTG")]
			WooriTG = 0x604E,
			[Description("trianglemicrosol")]
			trianglemicrosol = 0x604F,
			[Description("Nivo Controls Pvt Ltd")]
			NivoControlsPvtLtd = 0x6050,
			[Description("Nivis LLC")]
			NivisLLC = 0x6051,
			[Description("SKF USA")]
			SKFUSA = 0x6052,
			[Description("ESP Safety")]
			ESPSafety = 0x6053,
			[Description("HollySys")]
			HollySys = 0x6054,
			[Description("GF Signet")]
			GFSignet = 0x6055,
			[Description("Korosi Specindo")]
			KorosiSpecindo = 0x6056,
			[Description("Sierra Monitor")]
			SierraMonitor = 0x6057,
			[Description("Schneider Electric Systems USA, Inc.")]
			SchneiderElectricSystemsUSAInc3 = 0x6058,
			[Description("Emerson")]
			Emerson = 0x6059,
			[Description("ABM Sensor Tech")]
			ABMSensorTech = 0x605A,
			[Description("RIKEN KEIKI")]
			RIKENKEIKI = 0x605B,
			[Description("EEPL,PUNE,INDIA")]
			EEPLPUNEINDIA = 0x605C,
			[Description("Thermal Inst. Co.")]
			ThermalInstCo = 0x605D,
			[Description("HYDAC ELECTRONIC")]
			HYDACELECTRONIC = 0x605E,
			[Description("GNEUSS")]
			GNEUSS = 0x605F,
			[Description("Actuation Technologies")]
			ActuationTechnologies = 0x6060,
			[Description("Roxar")]
			Roxar = 0x6061,
			[Description("GASTRON CO.,LTD")]
			GASTRONCOLTD = 0x6062,
			[Description("HAMILTON Bonaduz")]
			HAMILTONBonaduz = 0x6063,
			[Description("Nobel Weighing Systems")]
			NobelWeighingSystems = 0x6064,
			[Description("ECD")]
			ECD = 0x6065,
			[Description("Sensor Electronics")]
			SensorElectronics = 0x6066,
			[Description("Senscient")]
			Senscient = 0x6067,
			[Description("Shanghai Kent Instrument Co.,Ltd.")]
			ShanghaiKentInstrumentCoLtd = 0x6068,
			[Description("Scott Safety")]
			ScottSafety = 0x6069,
			/// <summary>
			/// Shares the value 24688 with a member declared further down. ToString returns only
			/// one of the two names for 24688, so GetDescription shows one of the two labels, and a
			/// lookup by either label yields that same value.
			/// </summary>
			[Description("Welkin Co., Ltd.")]
			WelkinCoLtd = 24688,
			[Description("Teplopribor")]
			Teplopribor = 24683,
			[Description("Auburn Systems")]
			AuburnSystems = 24684,
			[Description("Therm-O-Disc")]
			ThermODisc = 24685,
			[Description("SWISA INSTRUMENT")]
			SWISAINSTRUMENT = 24686,
			[Description("Sage Metering, Inc.")]
			SageMeteringInc = 24687,
			[Description("Cooper Bussmann")]
			CooperBussmann = 24688,
			[Description("FSUE VNIIA")]
			FSUEVNIIA = 24689,
			[Description("Groveley Detection")]
			GroveleyDetection = 24690,
			[Description("Hengyang No. Photoelectric Info TechCo")]
			HengyangNoPhotoelectricInfoTechCo = 24691,
			[Description("Universal Flow")]
			UniversalFlow = 24692,
			[Description("Imtex Controls Ltd")]
			ImtexControlsLtd = 24693,
			[Description("Electronstandart-pribor")]
			ElectronstandartPribor = 24694,
			[Description("vMonitor")]
			vMonitor = 24695,
			[Description("Amtec Corporation")]
			AmtecCorporation = 24696,
			[Description("MTI")]
			MTI = 24697,
			[Description("BJZRZC")]
			BJZRZC = 24698,
			[Description("Volcatek Co., Ltd")]
			VolcatekCoLtd = 24699,
			[Description("AUMA")]
			AUMA = 24700,
			[Description("Maxim Integrated")]
			MaximIntegrated = 24701,
			[Description("Novus Automation")]
			NovusAutomation = 24702,
			[Description("Elster-Instromet")]
			ElsterInstromet = 24703,
			[Description("MISTRAS Group, Inc.")]
			MISTRASGroupInc = 24704,
			[Description("Gefran S.p.A.")]
			GefranSpA = 24705,
			[Description("Lumasense Technologies")]
			LumasenseTechnologies = 24706,
			[Description("Advanced Sensors Ltd")]
			AdvancedSensorsLtd = 24707,
			/// <summary>
			/// The label starts with a digit, so the identifier moves it to the end; the same holds
			/// for Sci3. Lookups must pass the label, not the identifier.
			/// </summary>
			[Description("3S")]
			S3 = 24708,
			[Description("akYtec GmbH")]
			akYtecGmbH = 24709,
			[Description("Euromag International S.r.l.")]
			EuromagInternationalSrl = 24710,
			[Description("Permasense")]
			Permasense = 24711,
			[Description("Isoil-Hemina")]
			IsoilHemina = 24712,
			[Description("Walsn")]
			Walsn = 24713,
			[Description("S-TEC")]
			STEC = 24714,
			[Description("SENSE")]
			SENSE = 24715,
			[Description("JUMO GmbH & Co KG")]
			JUMOGmbHAndCoKG = 24716,
			[Description("Xact Sensing LLC")]
			XactSensingLLC = 24717,
			[Description("Adaptive Wireless Solutions")]
			AdaptiveWirelessSolutions = 24718,
			[Description("NEW COSMOS ELECTRIC")]
			NEWCOSMOSELECTRIC = 24719,
			[Description("Scan-Sense AS")]
			ScanSenseAS = 24720,
			[Description("PSM Instrumentation Ltd")]
			PSMInstrumentationLtd = 24721,
			[Description("Nuoan")]
			Nuoan = 24722,
			[Description("SPA ANALITPRIBOR")]
			SPAANALITPRIBOR = 24723,
			[Description("Springfield Research Corp.")]
			SpringfieldResearchCorp = 24724,
			/// <summary>
			/// 24725 has no member; the sequence resumes at 24726. 24780 is likewise skipped
			/// further on.
			/// </summary>
			[Description("Precision Digital")]
			PrecisionDigital = 24726,
			[Description("Define Instruments")]
			DefineInstruments = 24727,
			[Description("Huizhong")]
			Huizhong = 24728,
			[Description("GASENSOR")]
			GASENSOR = 24729,
			[Description("Flowline")]
			Flowline = 24730,
			[Description("Norgren")]
			Norgren = 24731,
			[Description("SNPAS")]
			SNPAS = 24732,
			[Description("Chromalox")]
			Chromalox = 24733,
			[Description("Etrol")]
			Etrol = 24734,
			[Description("ZeHong")]
			ZeHong = 24735,
			[Description("ANALOG SYSTEMS")]
			ANALOGSYSTEMS = 24736,
			[Description("Teplokontrol")]
			Teplokontrol = 24737,
			[Description("STS")]
			STS = 24738,
			[Description("Bernard Controls")]
			BernardControls = 24739,
			[Description("action98")]
			action98 = 24740,
			[Description("GASTECH AUSTRALIA")]
			GASTECHAUSTRALIA = 24741,
			[Description("HANLA IMS Co., Ltd.")]
			HANLAIMSCoLtd = 24742,
			[Description("maxonic automation")]
			maxonicAutomation = 24743,
			[Description("Wilcoxon Research")]
			WilcoxonResearch = 24744,
			[Description("Shucheng S&T")]
			ShuchengST = 24745,
			[Description("RAE Systems (Shanghai) Inc.")]
			RAESystemsShanghaiInc = 24746,
			[Description("XI'AN DONG FENG MACHINERY&ELECTRONIC CO.,LTD")]
			XIANDONGFENGMACHINERYELECTRONICCOLTD = 24747,
			[Description("Techni AS")]
			TechniAS = 24748,
			[Description("OOO NPO Vakuummash")]
			OOONPOVakuummash = 24749,
			[Description("HengAn Instruments")]
			HengAnInstruments = 24750,
			[Description("Albatros")]
			Albatros = 24751,
			[Description("Texas Instruments")]
			TexasInstruments = 24752,
			[Description("Beijing Yanshan Times Instrument CO.,Ltd.")]
			BeijingYanshanTimesInstrumentCOLtd = 24753,
			[Description("Sample Devices")]
			PointLLC_H7 = 24754,
			[Description("Guided Ultrasonics")]
			GuidedUltrasonics = 24755,
			[Description("PLT")]
			PLT = 24756,
			[Description("SWAN Analytical Instruments")]
			SWANAnalyticalInstruments = 24757,
			[Description("SOLDO s.r.l.")]
			SOLDOsrl = 24758,
			[Description("Cameron")]
			Cameron = 24759,
			[Description("Hoerbiger")]
			Hoerbiger = 24760,
			[Description("Shanghai Yinuo")]
			ShanghaiYinuo = 24761,
			[Description("VIP NPK")]
			VIPNPK = 24762,
			[Description("HBSENSORS")]
			HBSENSORS = 24763,
			[Description("ProComSol, Ltd")]
			ProComSolLtd = 24764,
			[Description("HORIBA Advanced Techno")]
			HORIBAAdvancedTechno = 24765,
			[Description("Vivace")]
			Vivace = 24766,
			[Description("Andisoon")]
			Andisoon = 24767,
			[Description("ELMETRO")]
			ELMETRO = 24768,
			[Description("LIMACO")]
			LIMACO = 24769,
			[Description("Rhosonics Analytical BV")]
			RhosonicsAnalyticalBV = 24770,
			[Description("WISE Sensing Inc.")]
			WISESensingInc = 24771,
			[Description("STF BACS")]
			STFBACS = 24772,
			[Description("EMIS")]
			EMIS = 24773,
			[Description("K-Patents")]
			KPatents = 24774,
			[Description("Unifire")]
			Unifire = 24775,
			[Description("A3 Monitoring Ltd")]
			A3MonitoringLtd = 24776,
			[Description("Argosy Analytics Ltd.")]
			ArgosyAnalyticsLtd = 24777,
			[Description("VALTEK_SULAMERIC")]
			VALTEK_SULAMERIC = 24778,
			[Description("Elimko Ltd. Sti.")]
			ElimkoLtdSti = 24779,
			[Description("GODA Instruments")]
			GODAInstruments = 24781,
			[Description("Festo AG & Co. KG")]
			FestoAGCoKG = 24782,
			[Description("Puguang")]
			Puguang = 24783,
			[Description("Emco Controls A/S")]
			EmcoControlsAS = 24784,
			[Description("RIVERTRACE")]
			RIVERTRACE = 24785,
			[Description("Katronic")]
			Katronic = 24786,
			[Description("Rotex")]
			Rotex = 24787,
			[Description("ONICON Inc")]
			ONICONInc = 24788,
			[Description("DVG Automation")]
			DVGAutomation = 24789,
			[Description("CHENZHU INSTRUMENT")]
			CHENZHUINSTRUMENT = 24790,
			[Description("Hoentzsch GmbH")]
			HoentzschGmbH = 24791,
			[Description("Chongqing ChuanYi Automation Co. Ltd")]
			ChongqingChuanYiAutomationCoLtd = 24792,
			[Description("ANCN")]
			ANCN = 24793,
			[Description("Mitsubishi Hitachi Power Systems")]
			MitsubishiHitachiPowerSystems = 24794,
			[Description("OTIS Instruments")]
			OTISInstruments = 24795,
			[Description("KANEKO SANGYO")]
			KANEKOSANGYO = 24796,
			[Description("Kobold Messring")]
			KoboldMessring = 24797,
			[Description("SAMHOI")]
			SAMHOI = 24798,
			[Description("Die Erste Industry")]
			DieErsteIndustry = 24799,
			[Description("The Clark-Reliance Corp.")]
			TheClarkRelianceCorp = 24800,
			[Description("BALLUFF")]
			BALLUFF = 24801,
			[Description("WNK")]
			WNK = 24802,
			[Description("SME TEC ltd")]
			SMETECltd = 24803,
			[Description("Piezus Ltd")]
			PiezusLtd = 24804,
			[Description("G.M. International")]
			GMInternational = 24805,
			[Description("UniteQ Engineering BV")]
			UniteQEngineeringBV = 24806,
			[Description("Barksdale Control Products")]
			BarksdaleControlProducts = 24807,
			[Description("ERIS")]
			ERIS = 24808,
			[Description("GlobalTest")]
			GlobalTest = 24809,
			[Description("Danaher (Shanghai) Industrial Instrumentation Technologies R&D.,LTD.")]
			DanaherShanghaiIndustrialInstrumentationTechnologiesRDLTD = 24810,
			[Description("NIVUS")]
			NIVUS = 24811,
			[Description("FilterSense")]
			FilterSense = 24812,
			[Description("Beijing Huade Safety Engineering Technology Co., Ltd.")]
			BeijingHuadeSafetyEngineeringTechnologyCoLtd = 24813,
			[Description("Guangzhou Xitai")]
			GuangzhouXitai = 24814,
			[Description("BELA INSTRUMENTS")]
			BELAINSTRUMENTS = 24815,
			[Description("KEM Kueppers Elektromechanik")]
			KEMKueppersElektromechanik = 24816,
			[Description("Energoflow AG")]
			EnergoflowAG = 24817,
			[Description("IGM-Detector")]
			IGMDetector = 24818,
			[Description("WECAN INSTRUMENTS")]
			WECANINSTRUMENTS = 24819,
			[Description("VZLJOT")]
			VZLJOT = 24820,
			[Description("ROCKSENSOR")]
			ROCKSENSOR = 24821,
			[Description("TISSIN")]
			TISSIN = 24822,
			[Description("Heilongjiang Tongbao Sensor Company")]
			HeilongjiangTongbaoSensorCompany = 24823,
			[Description("SBEM Pvt. Ltd.")]
			SBEMPvtLtd = 24824,
			[Description("Noah Actuation")]
			NoahActuation = 24825,
			[Description("NOSHOK, Inc.")]
			NOSHOKInc = 24826,
			[Description("Energopribor")]
			Energopribor = 24827,
			[Description("POWERFLOW")]
			POWERFLOW = 24828,
			[Description("ADZ NAGANO")]
			ADZNAGANO = 24829,
			[Description("LEEG")]
			LEEG = 24830,
			[Description("Appleton Grp LLC")]
			AppletonGrpLLC = 24831,
			[Description("Canada Sensors Technology Inc.")]
			CanadaSensorsTechnologyInc = 24832,
			[Description("Rotork")]
			Rotork = 24833,
			[Description("EIP Enviro - Noida")]
			EIPEnviroNoida = 24834,
			[Description("WANDFLUH")]
			WANDFLUH = 24835,
			[Description("NEO Monitors AS")]
			NEOMonitorsAS = 24836,
			[Description("OOO OKB VEKTOR")]
			OOOOKBVEKTOR = 24837,
			[Description("CENTERO")]
			CENTERO = 24838,
			[Description("KMG Automation")]
			KMGAutomation = 24839,
			[Description("CLOU")]
			CLOU = 24840,
			[Description("GREYLINE")]
			GREYLINE = 24841,
			[Description("DELTA CONTROLS")]
			DELTACONTROLS = 24842,
			[Description("WISE CONTROL INC")]
			WISECONTROLINC = 24843,
			[Description("Metal Samples")]
			MetalSamples = 24844,
			[Description("Beite Instrument")]
			BeiteInstrument = 24845,
			[Description("CURTO")]
			CURTO = 24846,
			[Description("Samil PNU")]
			SamilPNU = 24847,
			[Description("Uniphos Envirotronics Pvt Ltd")]
			UniphosEnvirotronicsPvtLtd = 24848,
			[Description("Smart Embedded Systems")]
			SmartEmbeddedSystems = 24849,
			[Description("Tek-Trol")]
			TekTrol = 24850,
			[Description("YEPEF")]
			YEPEF = 24851,
			[Description("Adept Fluidyne Pvt. Ltd.")]
			AdeptFluidynePvtLtd = 24852,
			[Description("WUXI")]
			WUXI = 24853,
			[Description("ALCONT Ltd.")]
			ALCONTLtd = 24854,
			[Description("SADI Inc.")]
			SADIInc = 24855,
			[Description("Vibrotech Inc.")]
			VibrotechInc = 24856,
			[Description("Zhejiang AoXin Instrument Co., Ltd.")]
			ZhejiangAoXinInstrumentCoLtd = 24857,
			[Description("3-Sci")]
			Sci3 = 24858,
			[Description("Utthunga Technologies")]
			UtthungaTechnologies = 24859,
			[Description("Syscor")]
			Syscor = 24860,
			[Description("Molex")]
			Molex = 24861,
			[Description("SHENYANG LANSHEN INSTRUMENT CO., LTD")]
			SHENYANGLANSHENINSTRUMENTCOLTD = 24862,
			[Description("TERMOTRONIC")]
			TERMOTRONIC = 24863,
			[Description("SENKO")]
			SENKO = 24864,
			[Description("Aarohi Embedded Systems Pvt Ltd")]
			AarohiEmbeddedSystemsPvtLtd = 24865,
			[Description("Control Data Systems SRL")]
			ControlDataSystemsSRL = 24866,
			[Description("SHTRAY")]
			SHTRAY = 24867,
			[Description("Toshniwal Industries Private Limited")]
			ToshniwalIndustriesPrivateLimited = 24868,
			[Description("JSC EPF SIBNA")]
			JSCEPFSIBNA = 24869,
			[Description("FGD")]
			FGD = 24870,
			[Description("FELLOW KOGYO")]
			FELLOWKOGYO = 24871,
			[Description("Motherwell Tank Gauging")]
			MotherwellTankGauging = 24872,
			[Description("Taiyuan taico cmf co.,ltd")]
			Taiyuantaicocmfcoltd = 24873,
			[Description("Divigraph")]
			Divigraph = 24874,
			[Description("Wuzhong Instrument Co., Ltd.")]
			WuzhongInstrumentCoLtd = 24875,
			[Description("Chang Sung Ace Co., Ltd.")]
			ChangSungAceCoLtd = 24876,
			[Description("Ashcroft Instruments GmbH")]
			AshcroftInstrumentsGmbH = 24877,
			[Description("Adept Fluidyne Pvt Ltd")]
			AdeptFluidynePvtLtd2 = 24878,
			[Description("Korosi Specindo")]
			KorosiSpecindo2 = 24879,
			[Description("Diyuan")]
			Diyuan = 24880,
			[Description("New Power")]
			NewPower = 24881,
			[Description("Rheonik")]
			Rheonik = 24882,
			[Description("Aegis")]
			Aegis = 24883,
			[Description("SEG")]
			SEG = 24884,
			[Description("Hanwei Electronics Group Corporation")]
			HanweiElectronicsGroupCorporation = 24885,
			[Description("GEMÜ")]
			GEMU = 24886,
			[Description("BALDOTA CONTROL")]
			BALDOTACONTROL = 24887,
			[Description("Lauris Technologies Inc.")]
			LaurisTechnologiesInc = 24888,
			[Description("GKS")]
			GKS = 24889,
			[Description("BINDER GmbH")]
			BINDERGmbH = 24890,
			[Description("Micropack")]
			Micropack = 24891,
			/// <summary>
			/// A Cyrillic identifier with the numeric code in its name. 31076 is the largest value
			/// in the table and lies outside both regular ranges.
			/// </summary>
			[Description("НПФ ЭКСИС")]
			НПФ_ЭКСИС_31076 = 31076
		}
		/// <summary>
		/// The device identifier codes.
		/// Коды идентификаторов устройств
		/// </summary>
		/// <remarks>
		/// <!--
		/// Описание:		The device identifier codes.
		/// -->
		/// </remarks>
		public enum DeviceID
		{
			/// <summary>
			/// Backed by int, with codes written as hex. Several members share a label, for example
			/// the ISO and non-ISO variants and the H5 and H7 variants. GetDescription therefore
			/// shows the same text for different codes, and a lookup by that text returns only one
			/// of them.
			/// </summary>
			[Description("Unknown")]
			UNKNOWN = 0,
			[Description("ПИ-001/ПС (УПС)")]
			PI001_PS_H7_ISO = 0x0000E355,
			[Description("ПИ-001/ПЕ (УПЕ)")]
			PI001_PE_H7_ISO = 0x0000E356,
			[Description("ПИ-001/УП")]
			PI001_UP_H7_ISO = 0x0000E357,
			[Description("ПИ-001/ПС (УПС)")]
			PI001_PS_H7 = 0x0000E358,
			[Description("ПИ-001/ПЕ (УПЕ)")]
			PI001_PE_H7 = 0x0000E359,
			[Description("ПИ-001/УП")]
			PI001_UP_OLD_H7 = 0x0000E35D,
			[Description("ПИ-001/УПн")]
			PI001_UP_H7 = 0x0000E35A,
			[Description("ПИ-001/УПн")]
			PI001_UP_9P_H7 = 0x0000E35C,
			[Description("ИД-F")]
			ID_F_H7 = 0x0000E35B,
			[Description("ИД-F")]
			ID_F_H7_ISO = 0x0000E35E,
			/// <summary>
			/// Codes 0x81 to 0x84 lie far below the 0xE3xx group yet reuse its labels, so the code,
			/// not the label, is what tells these members apart.
			/// </summary>
			[Description("ПИ-001/ПС (УПС)")]
			PI001_PS_H5 = 0x00000081,
			[Description("ПИ-001/ПЕ (УПЕ)")]
			PI001_PE_H5 = 0x00000082,
			[Description("ИД-F")]
			ID_F_H5 = 0x00000083,
			[Description("ПИ-001/УП")]
			PI001_UP_OLD_H5 = 0x00000084,
			[Description("ПИ-001/УП")]
			PI001_UP_ZENDAVO_TT106 = 0x0000E360,
			[Description("ПИ-001/УП")]
			PI001_UP_ZENDAVO_TT306 = 0x0000E361,
			[Description("Метран 280")]
			METRAN_280_1 = 0x0000E37A,
			[Description("Метран 280")]
			METRAN_280_2 = 0x0000E37E,
			[Description("Метран 280")]
			METRAN_280_3 = 0x0000E36A,
			[Description("Метран 75")]
			METRAN_75 = 0x0000E36D,
			[Description("ZENDAVO-TT106H")]
			ZENDAVO_TT106 = 0x0000E40A,
			[Description("ZENDAVO-TT306H")]
			ZENDAVO_TT306 = 0x0000E635
		}
		/// <summary>
		/// Units codes.
		/// Всевозможные единицы измерения для различных измеряемых величин
		/// </summary>
		/// <remarks>
		/// <!--
		/// Описание:		Нормированные значения для различных единиц измерения, используются для совместного использования устройствами одного производителя
		/// -->
		/// </remarks>
		public enum UnitsCodes : byte
		{
			/// <summary>
			/// Byte unit codes with gaps; a code without a member, such as 40, shows as its digits.
			/// The flow-rate units are declared after the 250 to 253 set but carry codes from 15 to
			/// 138, so declaration order is not numeric order.
			/// </summary>
			[Description("")]
			UNDEFINED = 0,
			/// <summary>
			/// Labels use Unicode subscript and superscript digits such as ₂ and ². A lookup typed
			/// with plain digits, "InH2O", matches no label; every member here is labelled, so the
			/// identifier doesn't match either, and the call throws.
			/// </summary>
			[Description("InH₂O")]
			InH2O = 1,
			[Description("InHg")]
			InHg = 2,
			[Description("ftH₂O")]
			FtH2O = 3,
			[Description("mmH₂O")]
			mmH2O = 4,
			[Description("mmHg")]
			mmHg = 5,
			[Description("psi")]
			psi = 6,
			[Description("bar")]
			bar = 7,
			[Description("mbar")]
			mbar = 8,
			[Description("g/cm²")]
			g_SqCm = 9,
			[Description("kg/cm²")]
			kg_SqCm = 10,
			[Description("Pa")]
			PA = 11,
			[Description("kPa")]
			kPA = 12,
			[Description("torr")]
			torr = 13,
			[Description("atm")]
			ATM = 14,
			[Description("°C")]
			Celsius = 32,
			[Description("°F")]
			Fahrenheit = 33,
			[Description("°Rk")]
			Rankine = 34,
			[Description("K")]
			Kelvin = 35,
			[Description("mV")]
			mV = 36,
			[Description("Ω")]
			Ohm = 37,
			[Description("mA")]
			mA = 39,
			[Description("ft")]
			feet = 44,
			[Description("m")]
			meters = 45,
			[Description("in")]
			inch = 47,
			[Description("cm")]
			centimeters = 48,
			[Description("mm")]
			millimeters = 49,
			[Description("%")]
			Percent = 57,
			[Description("V")]
			Volt = 58,
			[Description("InH₂0 @60°F")]
			in_H2O_60_degrees_F = 145,
			[Description("kΩ")]
			kOhm = 163,
			[Description("cmH₂0 @4°C")]
			cm_H2O_4_degrees_C = 170,
			[Description("mH₂0 @4°C")]
			m_H2O_4_degrees_C = 171,
			[Description("cmHg")]
			cmHg = 172,
			[Description("lb/ft²")]
			lb_ft2 = 173,
			[Description("hPa")]
			hpa = 174,
			[Description("psia")]
			psia = 175,
			[Description("kg/m²")]
			kg_m2 = 176,
			[Description("ftH₂0 @4°C")]
			ft_H2O_4_degrees_C = 177,
			[Description("ftH₂0 @60°F")]
			ft_H2O_60_degrees_F = 178,
			[Description("mHg")]
			mHg = 179,
			/// <summary>
			/// The label starts with an upper-case M while the identifier is lower case. Lookup
			/// compares case, so only "Mpsi" finds this member.
			/// </summary>
			[Description("Mpsi")]
			mpsi = 180,
			[Description("oz/in²")]
			oz_in2 = 181,
			[Description("MPa")]
			MPa = 237,
			[Description("InH₂0 @4°C")]
			in_H2O_4_degrees_C = 238,
			[Description("mmH₂0 @4°C")]
			mm_H2O_4_degrees_C = 239,
			/// <summary>
			/// The shared set sits in the middle of the declarations. The flow units after it have
			/// their own explicit codes, none of which is 250 to 253.
			/// </summary>
			[Description("Не использовано")]
			NotUsed = 250,
			[Description("Нету")]
			None = 251,
			[Description("Неизвестный")]
			Unknown = 252,
			[Description("Специальный")]
			Special = 253,
			[Description("m³/h")]
			M3_H = 19,
			[Description("L/h")]
			Lt_H = 138,
			[Description("m³/min")]
			M3_Mm = 131,
			[Description("L/min")]
			Lt_Mm = 17,
			[Description("m³/s")]
			M3_S = 28,
			[Description("L/s")]
			Lt_S = 24,
			[Description("t/h")]
			Tn_H = 78,
			[Description("kg/min")]
			Kg_Mm = 74,
			[Description("kg/h")]
			Kg_H = 75,
			[Description("lb/min")]
			Lb_Mm = 81,
			[Description("lb/h")]
			Lb_H = 82,
			[Description("ft³/s")]
			Ft3_S = 26,
			[Description("ft³/min")]
			Ft3_Mm = 15,
			[Description("ft³/h")]
			Ft3_H = 130,
			[Description("bbl/s")]
			Bar3_S = 132,
			[Description("bbl/min")]
			Bar3_Mm = 133,
			[Description("bbl/h")]
			Bar3_H = 134,
			/// <summary>
			/// Probe takes 240, a code not used by any other unit in this table.
			/// </summary>
			[Description("Зонд")]
			Probe = 240
		}
		/// <summary>
		/// Variable Classification Values
		/// Значения классификаций переменных
		/// </summary>
		/// <remarks>
		/// <!--
		/// Описание:		Нормированные значения для классификаций переменных
		/// -->
		/// </remarks>
		public enum VariableClassisication : byte
		{
			/// <summary>
			/// Classification codes are 0, 64 to 91 without gaps, and the shared 250 to 253 set.
			/// Labels repeat the identifiers except in that shared set, so GetDescription and
			/// ToString agree for every other named code.
			/// </summary>
			[Description("NotClassified")]
			NotClassified = 0,
			[Description("Temperature")]
			Temperature = 64,
			[Description("Pressure")]
			Pressure = 65,
			[Description("VolumetricFlow")]
			VolumetricFlow = 66,
			[Description("Velocity")]
			Velocity = 67,
			[Description("Volume")]
			Volume = 68,
			[Description("Length")]
			Length = 69,
			[Description("Time")]
			Time = 70,
			[Description("Mass")]
			Mass = 71,
			[Description("MassFlow")]
			MassFlow = 72,
			[Description("MassPerVolume")]
			MassPerVolume = 73,
			[Description("Viscosity")]
			Viscosity = 74,
			[Description("AngularVelocity")]
			AngularVelocity = 75,
			[Description("Area")]
			Area = 76,
			[Description("Energy")]
			Energy = 77,
			[Description("Force")]
			Force = 78,
			[Description("Power")]
			Power = 79,
			[Description("Frequency")]
			Frequency = 80,
			[Description("Analytical")]
			Analytical = 81,
			[Description("Capacitance")]
			Capacitance = 82,
			[Description("Emf")]
			Emf = 83,
			[Description("Current")]
			Current = 84,
			[Description("Resistance")]
			Resistance = 85,
			[Description("Angle")]
			Angle = 86,
			[Description("Conductance")]
			Conductance = 87,
			[Description("VolumePerVolume")]
			VolumePerVolume = 88,
			[Description("VolumePerMass")]
			VolumePerMass = 89,
			[Description("Concentration")]
			Concentration = 90,
			[Description("ValveActuator")]
			ValveActuator = 91,
			[Description("Не использовано")]
			NotUsed = 250,
			[Description("Нету")]
			None = 251,
			[Description("Неизвестный")]
			Unknown = 252,
			[Description("Специальный")]
			Special = 253
		}
		/// <summary>
		/// Типы триммер потенциометров.
		/// </summary>
		public enum TrimPotType : byte
		{
			/// <summary>
			/// Two codes: 0 labelled zero and 1 labelled span.
			/// </summary>
			[DescriptionAttribute("Ноль")]
			TRIMPOT_ZERO = 0,
			[DescriptionAttribute("Шкала")]
			TRIMPOT_SPAN = 1
		}

		public enum ScalingType : byte
		{
			/// <summary>
			/// Codes run from 0 to 31 without gaps. From 2 on they come in runs of five per
			/// quantity, for gram, kilogram, tonne, litre, cubic metre and barrel: the amount, then
			/// per second, minute, hour and day. For a base code b, b + 3 is per hour; for example
			/// 7 is kilogram and 10 is kilogram per hour.
			/// </summary>
			[DescriptionAttribute("Специальный")]
			SCALING_TYPE_SPECIAL = 0,
			[DescriptionAttribute("%")]
			SCALING_TYPE_PERCENT = 1,
			[DescriptionAttribute("г")]
			SCALING_TYPE_GRAMM = 2,
			[DescriptionAttribute("г/сек")]
			SCALING_TYPE_GRAMM_PER_SEC = 3,
			[DescriptionAttribute("г/мин")]
			SCALING_TYPE_GRAMM_PER_MIN = 4,
			[DescriptionAttribute("г/ч")]
			SCALING_TYPE_GRAMM_PER_HOUR = 5,
			[DescriptionAttribute("г/день")]
			SCALING_TYPE_GRAMM_PER_DAY = 6,
			[DescriptionAttribute("кг")]
			SCALING_TYPE_KILOGRAMM = 7,
			[DescriptionAttribute("кг/сек")]
			SCALING_TYPE_KILOGRAMM_PER_SEC = 8,
			[DescriptionAttribute("кг/мин")]
			SCALING_TYPE_KILOGRAMM_PER_MIN = 9,
			[DescriptionAttribute("кг/ч")]
			SCALING_TYPE_KILOGRAMM_PER_HOUR = 10,
			[DescriptionAttribute("кг/день")]
			SCALING_TYPE_KILOGRAMM_PER_DAY = 11,
			[DescriptionAttribute("т")]
			SCALING_TYPE_TONN = 12,
			[DescriptionAttribute("т/сек")]
			SCALING_TYPE_TONN_PER_SEC = 13,
			[DescriptionAttribute("т/мин")]
			SCALING_TYPE_TONN_PER_MIN = 14,
			[DescriptionAttribute("т/ч")]
			SCALING_TYPE_TONN_PER_HOUR = 15,
			[DescriptionAttribute("т/день")]
			SCALING_TYPE_TONN_PER_DAY = 16,
			[DescriptionAttribute("л")]
			SCALING_TYPE_LITRE = 17,
			[DescriptionAttribute("л/сек")]
			SCALING_TYPE_LITRE_PER_SEC = 18,
			[DescriptionAttribute("л/мин")]
			SCALING_TYPE_LITRE_PER_MIN = 19,
			[DescriptionAttribute("л/ч")]
			SCALING_TYPE_LITRE_PER_HOUR = 20,
			[DescriptionAttribute("л/день")]
			SCALING_TYPE_LITRE_PER_DAY = 21,
			[DescriptionAttribute("м³")]
			SCALING_TYPE_M3 = 22,
			[DescriptionAttribute("м³/сек")]
			SCALING_TYPE_M3_PER_SEC = 23,
			[DescriptionAttribute("м³/мин")]
			SCALING_TYPE_M3_PER_MIN = 24,
			[DescriptionAttribute("м³/ч")]
			SCALING_TYPE_M3_PER_HOUR = 25,
			[DescriptionAttribute("м³/день")]
			SCALING_TYPE_M3_PER_DAY = 26,
			[DescriptionAttribute("bbl")]
			SCALING_TYPE_BBLS = 27,
			[DescriptionAttribute("bbl/сек")]
			SCALING_TYPE_BBLS_PER_SEC = 28,
			[DescriptionAttribute("bbl/мин")]
			SCALING_TYPE_BBLS_PER_MIN = 29,
			[DescriptionAttribute("bbl/ч")]
			SCALING_TYPE_BBLS_PER_HOUR = 30,
			[DescriptionAttribute("bbl/день")]
			SCALING_TYPE_BBLS_PER_DAY = 31
		};

		/// <summary>
		/// The calibration type of the device variable.
		/// Тип какалибровки для переменной.
		/// </summary>
		public enum CalibrationType : byte
		{
			/// <summary>
			/// Calibration codes run from 0 to 6 without gaps, and 0 is labelled as no calibration,
			/// so an unset value reads as no calibration.
			/// </summary>
			[Description("Калибровка Ничего")]
			NOTHING = 0,
			[Description("Калибровка Термопары")]
			C_THERMOPAIR = 1,
			[Description("Калибровка Компенсация ХС")]
			C_COMPENSATION = 2,
			[Description("Калибровка Сопротивление")]
			C_RESISTANCE = 3,
			[Description("Калибровка Давление")]
			C_PRESSURE = 4,
			[Description("Калибровка Коррекция")]
			C_CORRECTION = 5,
			[Description("Калибровка Давление(температура)")]
			C_PRESSURE_TEMPERATURE = 6
		}

		/// <summary>
		/// The adc gain.
	  /// Усиление.
		/// </summary>
		public enum AdcGainType : byte
		{
			/// <summary>
			/// Each code equals its gain factor, powers of two from 1 to 128, so (byte)value is the
			/// multiplier itself. No member has code 0, so default(AdcGainType) is not a named gain
			/// and GetDescription returns "0"; a code such as 3 likewise shows as "3".
			/// </summary>
			[Description("1")]
			ADC_GAIN_1 = 1,
			[Description("2")]
			ADC_GAIN_2 = 2,
			[Description("4")]
			ADC_GAIN_4 = 4,
			[Description("8")]
			ADC_GAIN_8 = 8,
			[Description("16")]
			ADC_GAIN_16 = 16,
			[Description("32")]
			ADC_GAIN_32 = 32,
			[Description("64")]
			ADC_GAIN_64 = 64,
			[Description("128")]
			ADC_GAIN_128 = 128
		};

		/// <summary>
		/// The compensation state.
		/// Режим компенсации.
		/// </summary>
		public enum CompensationState : byte
		{
			/// <summary>
			/// Only 0 and 1 are named; any other byte shows as its digits.
			/// </summary>
			[DescriptionAttribute("Компенсация отключенавключена")]
			Off = 0,
			[DescriptionAttribute("Компенсация включена")]
			On = 1
		};

		/// <summary>
		/// Таблица пользовательской линеаризации (248-252); номер - индекс в SpecialDevice.UserCorrection.
		/// </summary>
		public enum UserCorrectionType : byte
		{
			/// <summary>
			/// The codes are consecutive from zero, which lets a value serve directly as an index.
			/// A member added out of that sequence would point past the entries it is used to
			/// select.
			/// </summary>
			[DescriptionAttribute("Сенсор 1")]
			Sensor1 = 0,
			[DescriptionAttribute("Сенсор 2")]
			Sensor2 = 1,
			[DescriptionAttribute("Токовая петля")]
			CurrentLoop = 2
		}

		/// <summary>
		/// Режим компенсации холодного спая (242, 243).
		/// </summary>
		public enum CJMode : byte
		{
			/// <summary>
			/// By label, 0 is automatic, 1 a fixed value and 2 off. Automatic is therefore the
			/// default.
			/// </summary>
			[DescriptionAttribute("Автоматическая")]
			Automatic = 0,
			[DescriptionAttribute("Фиксированное значение")]
			Manual = 1,
			[DescriptionAttribute("Отключена")]
			None = 2
		}

		/// <summary>
		/// Схема подключения термосопротивления (240, 241).
		/// </summary>
		public enum SensorResistanceConnectionScheme : byte
		{
			/// <summary>
			/// The codes run opposite to the wire count: 0 is four-wire and 2 is two-wire, so the
			/// code is not the number of wires.
			/// </summary>
			[DescriptionAttribute("4-х проводная")]
			FourWire = 0,
			[DescriptionAttribute("3-х проводная")]
			ThreeWire = 1,
			[DescriptionAttribute("2-х проводная")]
			TwoWire = 2
		}

		/// <summary>
		/// Коррекция дрейфа сенсора (64768).
		/// </summary>
		public enum DriftMode : byte
		{
			/// <summary>
			/// By label, 0 is off, 1 offset correction and 2 scale correction; off is the default.
			/// </summary>
			[DescriptionAttribute("Отключена")]
			Disabled = 0,
			[DescriptionAttribute("Смещение")]
			Offset = 1,
			[DescriptionAttribute("Масштаб")]
			Scale = 2
		}

		/// <summary>
		/// By label, 0 is off, 1 alarm on sensor removal and 2 alarm on drift. The codes are
		/// distinct choices, not bits, so they are not meant to be combined.
		/// </summary>
		public enum DriftAlarmRule : byte
		{
			[DescriptionAttribute("Отключена")]
			Disabled = 0,
			[DescriptionAttribute("Сигнализация при отключении сенсора")]
			EnabledRemovalAlarm = 1,
			[DescriptionAttribute("Сигнализация при дрейфе")]
			EnabledDriftAlarm = 2
		}

		/// <summary>
		/// Результат диагностики дрейфа (64770).
		/// </summary>
		public enum DriftStatus : byte
		{
			/// <summary>
			/// Unknown is code 0 and so also the default value; an unset status reads as unknown
			/// rather than normal.
			/// </summary>
			[DescriptionAttribute("Неизвестно")]
			Unknown = 0,
			[DescriptionAttribute("Норма")]
			Ok = 1,
			[DescriptionAttribute("Соответствует")]
			Conformity = 2,
			[DescriptionAttribute("Не соответствует")]
			NonConformity = 3
		}
	}
}
