/*
 * Builds a shared lookup from TextEnum members to text. The static constructor fills it once by
 * pairing each member from L00001 to L00175 with the result of GetText for a fixed integer.
 * Callers read the public keyPair field. The runtime runs the static constructor before the
 * class's static members are first used, so callers need no explicit setup call. Every method
 * carries NoInlining, which stops the JIT from merging its body into callers.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class TextKeyValue
{
	/// <summary>
	/// Public, static and not readonly, so any code can read it and also replace it; replacing it
	/// drops whatever the static constructor set up. Reading a key that is absent through the
	/// indexer throws KeyNotFoundException, so TryGetValue or ContainsKey is the way to check for a
	/// key.
	/// </summary>
	public static Dictionary<TextEnum, string> keyPair;

	/// <summary>
	/// Called once per entry by the static constructor, with the key first and the text object
	/// second. The value is typed object even though keyPair holds strings. The body shown here is
	/// empty.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void Add(TextEnum key, object value) {}

	/// <summary>
	/// The runtime runs this at most once per application domain, before keyPair or any other
	/// static member is first touched. If it throws, every later use of the type raises
	/// TypeInitializationException, so an error in any one entry makes the whole class unusable.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static TextKeyValue() {
		// Created before the first Add, so keyPair is not null for any reader once type
		// initialization has finished.
		keyPair = new Dictionary<TextEnum, string>();
		// Each line pairs the next TextEnum member, taken in numeric order, with GetText of a
		// different integer. The integers rise strictly, for example 112, 126, 140, so no two
		// entries share an argument and no key repeats. A new entry belongs at the end with the
		// next unused member.
		Add(TextEnum.L00001, GetText(112));
		Add(TextEnum.L00002, GetText(126));
		Add(TextEnum.L00003, GetText(140));
		Add(TextEnum.L00004, GetText(166));
		Add(TextEnum.L00005, GetText(174));
		Add(TextEnum.L00006, GetText(186));
		Add(TextEnum.L00007, GetText(198));
		Add(TextEnum.L00008, GetText(210));
		Add(TextEnum.L00009, GetText(218));
		Add(TextEnum.L00010, GetText(234));
		Add(TextEnum.L00011, GetText(258));
		Add(TextEnum.L00012, GetText(268));
		Add(TextEnum.L00013, GetText(280));
		Add(TextEnum.L00014, GetText(292));
		Add(TextEnum.L00015, GetText(324));
		Add(TextEnum.L00016, GetText(350));
		Add(TextEnum.L00017, GetText(362));
		Add(TextEnum.L00018, GetText(370));
		Add(TextEnum.L00019, GetText(378));
		Add(TextEnum.L00020, GetText(412));
		Add(TextEnum.L00021, GetText(428));
		Add(TextEnum.L00022, GetText(446));
		Add(TextEnum.L00023, GetText(508));
		Add(TextEnum.L00024, GetText(566));
		Add(TextEnum.L00025, GetText(574));
		Add(TextEnum.L00026, GetText(586));
		Add(TextEnum.L00027, GetText(606));
		Add(TextEnum.L00028, GetText(626));
		Add(TextEnum.L00029, GetText(650));
		Add(TextEnum.L00030, GetText(670));
		Add(TextEnum.L00031, GetText(688));
		Add(TextEnum.L00032, GetText(704));
		Add(TextEnum.L00033, GetText(738));
		Add(TextEnum.L00034, GetText(750));
		Add(TextEnum.L00035, GetText(768));
		Add(TextEnum.L00036, GetText(780));
		Add(TextEnum.L00037, GetText(832));
		Add(TextEnum.L00038, GetText(846));
		Add(TextEnum.L00039, GetText(864));
		Add(TextEnum.L00040, GetText(884));
		Add(TextEnum.L00041, GetText(912));
		Add(TextEnum.L00042, GetText(926));
		Add(TextEnum.L00043, GetText(938));
		Add(TextEnum.L00044, GetText(954));
		Add(TextEnum.L00045, GetText(970));
		Add(TextEnum.L00046, GetText(984));
		Add(TextEnum.L00047, GetText(1000));
		Add(TextEnum.L00048, GetText(1038));
		Add(TextEnum.L00049, GetText(1056));
		Add(TextEnum.L00050, GetText(1068));
		Add(TextEnum.L00051, GetText(1080));
		// The argument jumps from 1080 to 1202 here. GetText receives the number as written, and
		// no code in this class derives it from its neighbours.
		Add(TextEnum.L00052, GetText(1202));
		Add(TextEnum.L00053, GetText(1220));
		Add(TextEnum.L00054, GetText(1232));
		Add(TextEnum.L00055, GetText(1244));
		Add(TextEnum.L00056, GetText(1258));
		Add(TextEnum.L00057, GetText(1284));
		Add(TextEnum.L00058, GetText(1310));
		Add(TextEnum.L00059, GetText(1322));
		Add(TextEnum.L00060, GetText(1330));
		Add(TextEnum.L00061, GetText(1340));
		Add(TextEnum.L00062, GetText(1374));
		Add(TextEnum.L00063, GetText(1424));
		Add(TextEnum.L00064, GetText(1468));
		Add(TextEnum.L00065, GetText(1510));
		Add(TextEnum.L00066, GetText(1544));
		Add(TextEnum.L00067, GetText(1578));
		Add(TextEnum.L00068, GetText(1590));
		Add(TextEnum.L00069, GetText(1602));
		Add(TextEnum.L00070, GetText(1618));
		Add(TextEnum.L00071, GetText(1704));
		Add(TextEnum.L00072, GetText(1714));
		Add(TextEnum.L00073, GetText(1774));
		Add(TextEnum.L00074, GetText(1790));
		Add(TextEnum.L00075, GetText(1800));
		Add(TextEnum.L00076, GetText(1822));
		Add(TextEnum.L00077, GetText(1836));
		Add(TextEnum.L00078, GetText(1852));
		Add(TextEnum.L00079, GetText(1866));
		Add(TextEnum.L00080, GetText(1878));
		Add(TextEnum.L00081, GetText(1906));
		Add(TextEnum.L00082, GetText(1924));
		Add(TextEnum.L00083, GetText(1950));
		Add(TextEnum.L00084, GetText(1958));
		Add(TextEnum.L00085, GetText(1982));
		Add(TextEnum.L00086, GetText(2012));
		Add(TextEnum.L00087, GetText(2032));
		Add(TextEnum.L00088, GetText(2056));
		Add(TextEnum.L00089, GetText(2094));
		Add(TextEnum.L00090, GetText(2194));
		Add(TextEnum.L00091, GetText(2250));
		Add(TextEnum.L00092, GetText(2262));
		Add(TextEnum.L00093, GetText(2294));
		Add(TextEnum.L00094, GetText(2350));
		Add(TextEnum.L00095, GetText(2378));
		Add(TextEnum.L00096, GetText(2406));
		Add(TextEnum.L00097, GetText(2418));
		Add(TextEnum.L00098, GetText(2430));
		Add(TextEnum.L00099, GetText(2442));
		Add(TextEnum.L00100, GetText(2454));
		Add(TextEnum.L00101, GetText(2504));
		Add(TextEnum.L00102, GetText(2534));
		Add(TextEnum.L00103, GetText(2566));
		Add(TextEnum.L00104, GetText(2640));
		Add(TextEnum.L00105, GetText(2714));
		Add(TextEnum.L00106, GetText(2804));
		Add(TextEnum.L00107, GetText(2852));
		Add(TextEnum.L00108, GetText(2886));
		Add(TextEnum.L00109, GetText(2920));
		Add(TextEnum.L00110, GetText(2986));
		Add(TextEnum.L00111, GetText(3030));
		Add(TextEnum.L00112, GetText(3046));
		Add(TextEnum.L00113, GetText(3066));
		Add(TextEnum.L00114, GetText(3090));
		Add(TextEnum.L00115, GetText(3110));
		Add(TextEnum.L00116, GetText(3122));
		Add(TextEnum.L00117, GetText(3134));
		Add(TextEnum.L00118, GetText(3156));
		Add(TextEnum.L00119, GetText(3166));
		Add(TextEnum.L00120, GetText(3228));
		Add(TextEnum.L00121, GetText(3240));
		Add(TextEnum.L00122, GetText(3252));
		Add(TextEnum.L00123, GetText(3264));
		Add(TextEnum.L00124, GetText(3280));
		Add(TextEnum.L00125, GetText(3296));
		Add(TextEnum.L00126, GetText(3312));
		Add(TextEnum.L00127, GetText(3330));
		Add(TextEnum.L00128, GetText(3386));
		Add(TextEnum.L00129, GetText(3422));
		Add(TextEnum.L00130, GetText(3506));
		Add(TextEnum.L00131, GetText(3522));
		Add(TextEnum.L00132, GetText(3534));
		Add(TextEnum.L00133, GetText(3542));
		Add(TextEnum.L00134, GetText(3590));
		Add(TextEnum.L00135, GetText(3596));
		Add(TextEnum.L00136, GetText(3608));
		Add(TextEnum.L00137, GetText(3620));
		Add(TextEnum.L00138, GetText(3632));
		Add(TextEnum.L00139, GetText(3640));
		Add(TextEnum.L00140, GetText(3684));
		Add(TextEnum.L00141, GetText(3696));
		Add(TextEnum.L00142, GetText(3722));
		Add(TextEnum.L00143, GetText(3772));
		Add(TextEnum.L00144, GetText(3800));
		Add(TextEnum.L00145, GetText(3820));
		Add(TextEnum.L00146, GetText(3888));
		Add(TextEnum.L00147, GetText(3898));
		Add(TextEnum.L00148, GetText(3910));
		Add(TextEnum.L00149, GetText(3950));
		Add(TextEnum.L00150, GetText(3962));
		Add(TextEnum.L00151, GetText(3972));
		Add(TextEnum.L00152, GetText(3984));
		Add(TextEnum.L00153, GetText(3998));
		Add(TextEnum.L00154, GetText(4018));
		Add(TextEnum.L00155, GetText(4034));
		Add(TextEnum.L00156, GetText(4108));
		Add(TextEnum.L00157, GetText(4134));
		Add(TextEnum.L00158, GetText(4146));
		Add(TextEnum.L00159, GetText(4184));
		Add(TextEnum.L00160, GetText(4222));
		Add(TextEnum.L00161, GetText(4230));
		Add(TextEnum.L00162, GetText(4242));
		Add(TextEnum.L00163, GetText(4254));
		Add(TextEnum.L00164, GetText(4268));
		Add(TextEnum.L00165, GetText(4284));
		Add(TextEnum.L00166, GetText(4294));
		Add(TextEnum.L00167, GetText(4320));
		Add(TextEnum.L00168, GetText(4344));
		Add(TextEnum.L00169, GetText(4356));
		Add(TextEnum.L00170, GetText(4400));
		Add(TextEnum.L00171, GetText(4428));
		Add(TextEnum.L00172, GetText(4440));
		Add(TextEnum.L00173, GetText(4452));
		Add(TextEnum.L00174, GetText(4472));
		// Last pair in the table. Any code that reads keyPair sees only what this constructor has
		// finished setting up.
		Add(TextEnum.L00175, GetText(4500));
	}

	/// <summary>
	/// Does nothing. All state is static, so instances hold no data and need not be created to use
	/// the table.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public TextKeyValue() {}

	/// <summary>
	/// Visible only inside the same assembly. It returns object, so callers that need a string must
	/// convert or cast the result.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetText(int index)
	{
		// As shown, this returns null for every index, so each Add call in the static constructor
		// gets null as its value.
		return null;
	}
}
