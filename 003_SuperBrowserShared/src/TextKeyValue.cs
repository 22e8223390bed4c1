/*
 * Builds a static table that pairs each of the 181 TextEnum members L00001 through L00181 with a
 * text value. The static constructor creates the keyPair dictionary, then steps through one fixed
 * sequence. At each step it asks GetText for a value by integer offset and passes the key and that
 * value to Add. Callers read the table through the public keyPair field. The static constructor
 * runs once, before the first use of any static member or the first instance, so this setup is
 * complete before any code reaches keyPair through this class.
 */
using System.Collections.Generic;

/// <summary>
/// Declares no instance fields, so every instance is empty and all data lives in the static
/// keyPair.
/// </summary>
public class TextKeyValue
{
	/// <summary>
	/// Public and not readonly, so code outside this class can replace the dictionary or edit its
	/// entries after the static constructor assigns it; keys are TextEnum members and values are
	/// strings.
	/// </summary>
	public static Dictionary<TextEnum, string> keyPair;
	/// <summary>
	/// NoInlining keeps the JIT from folding this helper into its callers, so each of the 181 calls
	/// in the static constructor remains a real call. The value parameter is typed object, which
	/// lets GetText's object result be passed straight through without a cast.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static void Add(TextEnum key, object value)
	{

	}
	/// <summary>
	/// C# runs a static constructor at most once per application domain, on first touch of the
	/// type; if it throws, the type becomes unusable and every later access raises
	/// TypeInitializationException.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static TextKeyValue()
	{
		// Assigned before any Add call, so keyPair is never null from here on and starts as an
		// empty dictionary.
		keyPair = new Dictionary<TextEnum, string>();
		// Each line pairs the next enum member with the result of GetText at one offset. The
		// offsets rise strictly across the sequence, from 498 here to 5010 at the last call, and
		// every one is even. For example, L00002 takes GetText(512), which is 14 above the 498
		// used for L00001.
		Add(TextEnum.L00001, GetText(498));
		Add(TextEnum.L00002, GetText(512));
		Add(TextEnum.L00003, GetText(526));
		Add(TextEnum.L00004, GetText(552));
		Add(TextEnum.L00005, GetText(560));
		Add(TextEnum.L00006, GetText(572));
		Add(TextEnum.L00007, GetText(584));
		Add(TextEnum.L00008, GetText(596));
		Add(TextEnum.L00009, GetText(604));
		Add(TextEnum.L00010, GetText(620));
		Add(TextEnum.L00011, GetText(644));
		Add(TextEnum.L00012, GetText(654));
		Add(TextEnum.L00013, GetText(666));
		Add(TextEnum.L00014, GetText(678));
		Add(TextEnum.L00015, GetText(710));
		Add(TextEnum.L00016, GetText(736));
		Add(TextEnum.L00017, GetText(748));
		Add(TextEnum.L00018, GetText(756));
		Add(TextEnum.L00019, GetText(764));
		Add(TextEnum.L00020, GetText(798));
		Add(TextEnum.L00021, GetText(814));
		Add(TextEnum.L00022, GetText(832));
		Add(TextEnum.L00023, GetText(894));
		Add(TextEnum.L00024, GetText(952));
		Add(TextEnum.L00025, GetText(960));
		Add(TextEnum.L00026, GetText(972));
		Add(TextEnum.L00027, GetText(992));
		Add(TextEnum.L00028, GetText(1012));
		Add(TextEnum.L00029, GetText(1036));
		Add(TextEnum.L00030, GetText(1056));
		Add(TextEnum.L00031, GetText(1074));
		Add(TextEnum.L00032, GetText(1090));
		Add(TextEnum.L00033, GetText(1124));
		Add(TextEnum.L00034, GetText(1136));
		Add(TextEnum.L00035, GetText(1154));
		Add(TextEnum.L00036, GetText(1166));
		Add(TextEnum.L00037, GetText(1218));
		Add(TextEnum.L00038, GetText(1232));
		Add(TextEnum.L00039, GetText(1250));
		Add(TextEnum.L00040, GetText(1270));
		Add(TextEnum.L00041, GetText(1298));
		Add(TextEnum.L00042, GetText(1312));
		Add(TextEnum.L00043, GetText(1324));
		Add(TextEnum.L00044, GetText(1340));
		Add(TextEnum.L00045, GetText(1356));
		Add(TextEnum.L00046, GetText(1370));
		Add(TextEnum.L00047, GetText(1386));
		Add(TextEnum.L00048, GetText(1424));
		Add(TextEnum.L00049, GetText(1442));
		Add(TextEnum.L00050, GetText(1454));
		Add(TextEnum.L00051, GetText(1466));
		Add(TextEnum.L00052, GetText(1588));
		Add(TextEnum.L00053, GetText(1606));
		Add(TextEnum.L00054, GetText(1618));
		Add(TextEnum.L00055, GetText(1630));
		Add(TextEnum.L00056, GetText(1644));
		Add(TextEnum.L00057, GetText(1670));
		Add(TextEnum.L00058, GetText(1696));
		Add(TextEnum.L00059, GetText(1708));
		Add(TextEnum.L00060, GetText(1716));
		Add(TextEnum.L00061, GetText(1726));
		Add(TextEnum.L00062, GetText(1760));
		Add(TextEnum.L00063, GetText(1810));
		Add(TextEnum.L00064, GetText(1854));
		Add(TextEnum.L00065, GetText(1896));
		Add(TextEnum.L00066, GetText(1930));
		Add(TextEnum.L00067, GetText(1964));
		Add(TextEnum.L00068, GetText(1976));
		Add(TextEnum.L00069, GetText(1988));
		Add(TextEnum.L00070, GetText(2004));
		Add(TextEnum.L00071, GetText(2090));
		Add(TextEnum.L00072, GetText(2100));
		Add(TextEnum.L00073, GetText(2160));
		Add(TextEnum.L00074, GetText(2176));
		Add(TextEnum.L00075, GetText(2186));
		Add(TextEnum.L00076, GetText(2208));
		Add(TextEnum.L00077, GetText(2222));
		Add(TextEnum.L00078, GetText(2238));
		Add(TextEnum.L00079, GetText(2252));
		Add(TextEnum.L00080, GetText(2264));
		Add(TextEnum.L00081, GetText(2292));
		Add(TextEnum.L00082, GetText(2310));
		Add(TextEnum.L00083, GetText(2336));
		Add(TextEnum.L00084, GetText(2344));
		Add(TextEnum.L00085, GetText(2368));
		Add(TextEnum.L00086, GetText(2398));
		Add(TextEnum.L00087, GetText(2418));
		Add(TextEnum.L00088, GetText(2442));
		Add(TextEnum.L00089, GetText(2480));
		Add(TextEnum.L00090, GetText(2580));
		Add(TextEnum.L00091, GetText(2636));
		Add(TextEnum.L00092, GetText(2648));
		Add(TextEnum.L00093, GetText(2680));
		Add(TextEnum.L00094, GetText(2736));
		Add(TextEnum.L00095, GetText(2764));
		Add(TextEnum.L00096, GetText(2792));
		Add(TextEnum.L00097, GetText(2804));
		Add(TextEnum.L00098, GetText(2816));
		Add(TextEnum.L00099, GetText(2828));
		Add(TextEnum.L00100, GetText(2840));
		Add(TextEnum.L00101, GetText(2890));
		Add(TextEnum.L00102, GetText(2920));
		Add(TextEnum.L00103, GetText(2952));
		Add(TextEnum.L00104, GetText(3026));
		Add(TextEnum.L00105, GetText(3100));
		Add(TextEnum.L00106, GetText(3190));
		Add(TextEnum.L00107, GetText(3238));
		Add(TextEnum.L00108, GetText(3272));
		Add(TextEnum.L00109, GetText(3306));
		Add(TextEnum.L00110, GetText(3372));
		Add(TextEnum.L00111, GetText(3416));
		Add(TextEnum.L00112, GetText(3432));
		Add(TextEnum.L00113, GetText(3452));
		Add(TextEnum.L00114, GetText(3476));
		Add(TextEnum.L00115, GetText(3496));
		Add(TextEnum.L00116, GetText(3508));
		Add(TextEnum.L00117, GetText(3520));
		Add(TextEnum.L00118, GetText(3542));
		Add(TextEnum.L00119, GetText(3552));
		Add(TextEnum.L00120, GetText(3614));
		Add(TextEnum.L00121, GetText(3626));
		Add(TextEnum.L00122, GetText(3638));
		Add(TextEnum.L00123, GetText(3650));
		Add(TextEnum.L00124, GetText(3666));
		Add(TextEnum.L00125, GetText(3682));
		Add(TextEnum.L00126, GetText(3698));
		Add(TextEnum.L00127, GetText(3716));
		Add(TextEnum.L00128, GetText(3772));
		Add(TextEnum.L00129, GetText(3808));
		Add(TextEnum.L00130, GetText(3892));
		Add(TextEnum.L00131, GetText(3908));
		Add(TextEnum.L00132, GetText(3920));
		Add(TextEnum.L00133, GetText(3928));
		Add(TextEnum.L00134, GetText(3976));
		Add(TextEnum.L00135, GetText(3982));
		Add(TextEnum.L00136, GetText(3994));
		Add(TextEnum.L00137, GetText(4006));
		Add(TextEnum.L00138, GetText(4018));
		Add(TextEnum.L00139, GetText(4026));
		Add(TextEnum.L00140, GetText(4070));
		Add(TextEnum.L00141, GetText(4082));
		Add(TextEnum.L00142, GetText(4108));
		Add(TextEnum.L00143, GetText(4158));
		Add(TextEnum.L00144, GetText(4186));
		Add(TextEnum.L00145, GetText(4206));
		Add(TextEnum.L00146, GetText(4274));
		Add(TextEnum.L00147, GetText(4284));
		Add(TextEnum.L00148, GetText(4296));
		Add(TextEnum.L00149, GetText(4336));
		Add(TextEnum.L00150, GetText(4348));
		Add(TextEnum.L00151, GetText(4358));
		Add(TextEnum.L00152, GetText(4370));
		Add(TextEnum.L00153, GetText(4384));
		Add(TextEnum.L00154, GetText(4404));
		Add(TextEnum.L00155, GetText(4420));
		Add(TextEnum.L00156, GetText(4494));
		Add(TextEnum.L00157, GetText(4520));
		Add(TextEnum.L00158, GetText(4532));
		Add(TextEnum.L00159, GetText(4570));
		Add(TextEnum.L00160, GetText(4608));
		Add(TextEnum.L00161, GetText(4616));
		Add(TextEnum.L00162, GetText(4628));
		Add(TextEnum.L00163, GetText(4640));
		Add(TextEnum.L00164, GetText(4654));
		Add(TextEnum.L00165, GetText(4670));
		Add(TextEnum.L00166, GetText(4680));
		Add(TextEnum.L00167, GetText(4706));
		Add(TextEnum.L00168, GetText(4730));
		Add(TextEnum.L00169, GetText(4742));
		Add(TextEnum.L00170, GetText(4786));
		Add(TextEnum.L00171, GetText(4814));
		Add(TextEnum.L00172, GetText(4826));
		Add(TextEnum.L00173, GetText(4838));
		Add(TextEnum.L00174, GetText(4858));
		Add(TextEnum.L00175, GetText(4886));
		Add(TextEnum.L00176, GetText(4908));
		Add(TextEnum.L00177, GetText(4928));
		Add(TextEnum.L00178, GetText(4942));
		Add(TextEnum.L00179, GetText(4976));
		Add(TextEnum.L00180, GetText(4994));
		// Last entry: L00181 with offset 5010, closing a run of 181 consecutive pairs with no gaps
		// in the enum numbering from L00001.
		Add(TextEnum.L00181, GetText(5010));
	}
	/// <summary>
	/// Creating an instance first triggers the static constructor if it has not yet run, so new
	/// TextKeyValue() also guarantees the table setup; the body itself adds nothing.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public TextKeyValue()
	{

	}
	/// <summary>
	/// Maps an integer offset to a value for the table. It is internal, so only code in the same
	/// assembly can call it, and within this class the static constructor is its only caller.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static object GetText(int offset)
	{
		return null;
	}
}
