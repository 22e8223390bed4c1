/*
 * Sets up a shared map from TextEnum keys to strings. The static constructor first puts an empty
 * Dictionary in keyPair. It then makes 180 calls, one for each key from L00001 to L00180: each
 * call passes an integer id to LookupText and hands the result, with the key, to StoreText.
 * LookupText returns null for every id and StoreText has an empty body, so as shown no pair is
 * ever written and keyPair is still an empty dictionary when initialization ends.
 */
using System.Collections.Generic;

public class TextKeyValue
{
    /// <summary>
    /// Public, static and not readonly, so any code can mutate or replace it, and every instance
    /// sees the same object. Reading a missing key through the indexer throws KeyNotFoundException,
    /// while TryGetValue returns false. Both cases apply to every key here, because nothing is
    /// added during initialization.
    /// </summary>
    public static Dictionary<TextEnum, string> keyPair;

    /// <summary>
    /// Takes the value as object although keyPair stores strings, so a body that wrote to keyPair
    /// would need a conversion. Its body is empty, so a call has no effect on any state.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void Add(TextEnum key, object value)
    {
    }

    /// <summary>
    /// The runtime runs this once, before the first access to keyPair or any other static member.
    /// If it threw, every later use of the type would fail with TypeInitializationException.
    /// Because of that, a StoreText or LookupText body that can throw would make the whole type
    /// unusable, not just one entry.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static TextKeyValue()
    {
        // Must come before the StoreText calls. If a StoreText body read or wrote keyPair while
        // the field was still null, it would throw NullReferenceException inside the type
        // initializer.
        keyPair = new Dictionary<TextEnum, string>();
        // Each line pairs one key with the id given to LookupText, and no step depends on another,
        // so the lines can be reordered without changing the outcome as shown. Traced:
        // LookupText(112) returns null, StoreText(TextEnum.L00001, null) returns without writing,
        // and keyPair.Count stays 0.
        StoreText(TextEnum.L00001, LookupText(112));
        StoreText(TextEnum.L00002, LookupText(126));
        StoreText(TextEnum.L00003, LookupText(140));
        StoreText(TextEnum.L00004, LookupText(166));
        StoreText(TextEnum.L00005, LookupText(174));
        StoreText(TextEnum.L00006, LookupText(186));
        StoreText(TextEnum.L00007, LookupText(198));
        StoreText(TextEnum.L00008, LookupText(210));
        StoreText(TextEnum.L00009, LookupText(218));
        StoreText(TextEnum.L00010, LookupText(234));
        StoreText(TextEnum.L00011, LookupText(258));
        StoreText(TextEnum.L00012, LookupText(268));
        StoreText(TextEnum.L00013, LookupText(280));
        StoreText(TextEnum.L00014, LookupText(292));
        StoreText(TextEnum.L00015, LookupText(324));
        StoreText(TextEnum.L00016, LookupText(350));
        StoreText(TextEnum.L00017, LookupText(362));
        StoreText(TextEnum.L00018, LookupText(370));
        StoreText(TextEnum.L00019, LookupText(378));
        StoreText(TextEnum.L00020, LookupText(412));
        StoreText(TextEnum.L00021, LookupText(428));
        StoreText(TextEnum.L00022, LookupText(446));
        StoreText(TextEnum.L00023, LookupText(508));
        StoreText(TextEnum.L00024, LookupText(566));
        StoreText(TextEnum.L00025, LookupText(574));
        StoreText(TextEnum.L00026, LookupText(586));
        StoreText(TextEnum.L00027, LookupText(606));
        StoreText(TextEnum.L00028, LookupText(626));
        StoreText(TextEnum.L00029, LookupText(650));
        StoreText(TextEnum.L00030, LookupText(670));
        StoreText(TextEnum.L00031, LookupText(688));
        StoreText(TextEnum.L00032, LookupText(704));
        StoreText(TextEnum.L00033, LookupText(738));
        StoreText(TextEnum.L00034, LookupText(750));
        StoreText(TextEnum.L00035, LookupText(768));
        StoreText(TextEnum.L00036, LookupText(780));
        StoreText(TextEnum.L00037, LookupText(832));
        StoreText(TextEnum.L00038, LookupText(846));
        StoreText(TextEnum.L00039, LookupText(864));
        StoreText(TextEnum.L00040, LookupText(884));
        StoreText(TextEnum.L00041, LookupText(912));
        StoreText(TextEnum.L00042, LookupText(926));
        StoreText(TextEnum.L00043, LookupText(938));
        StoreText(TextEnum.L00044, LookupText(954));
        StoreText(TextEnum.L00045, LookupText(970));
        StoreText(TextEnum.L00046, LookupText(984));
        StoreText(TextEnum.L00047, LookupText(1000));
        StoreText(TextEnum.L00048, LookupText(1038));
        StoreText(TextEnum.L00049, LookupText(1056));
        StoreText(TextEnum.L00050, LookupText(1068));
        StoreText(TextEnum.L00051, LookupText(1080));
        StoreText(TextEnum.L00052, LookupText(1202));
        StoreText(TextEnum.L00053, LookupText(1220));
        StoreText(TextEnum.L00054, LookupText(1232));
        StoreText(TextEnum.L00055, LookupText(1244));
        StoreText(TextEnum.L00056, LookupText(1258));
        StoreText(TextEnum.L00057, LookupText(1284));
        StoreText(TextEnum.L00058, LookupText(1310));
        StoreText(TextEnum.L00059, LookupText(1322));
        StoreText(TextEnum.L00060, LookupText(1330));
        StoreText(TextEnum.L00061, LookupText(1340));
        StoreText(TextEnum.L00062, LookupText(1374));
        StoreText(TextEnum.L00063, LookupText(1424));
        StoreText(TextEnum.L00064, LookupText(1468));
        StoreText(TextEnum.L00065, LookupText(1510));
        StoreText(TextEnum.L00066, LookupText(1544));
        StoreText(TextEnum.L00067, LookupText(1578));
        StoreText(TextEnum.L00068, LookupText(1590));
        StoreText(TextEnum.L00069, LookupText(1602));
        StoreText(TextEnum.L00070, LookupText(1618));
        StoreText(TextEnum.L00071, LookupText(1704));
        StoreText(TextEnum.L00072, LookupText(1714));
        StoreText(TextEnum.L00073, LookupText(1774));
        StoreText(TextEnum.L00074, LookupText(1790));
        StoreText(TextEnum.L00075, LookupText(1800));
        StoreText(TextEnum.L00076, LookupText(1822));
        StoreText(TextEnum.L00077, LookupText(1836));
        StoreText(TextEnum.L00078, LookupText(1852));
        StoreText(TextEnum.L00079, LookupText(1866));
        StoreText(TextEnum.L00080, LookupText(1878));
        StoreText(TextEnum.L00081, LookupText(1906));
        StoreText(TextEnum.L00082, LookupText(1924));
        StoreText(TextEnum.L00083, LookupText(1950));
        StoreText(TextEnum.L00084, LookupText(1958));
        StoreText(TextEnum.L00085, LookupText(1982));
        StoreText(TextEnum.L00086, LookupText(2012));
        StoreText(TextEnum.L00087, LookupText(2032));
        StoreText(TextEnum.L00088, LookupText(2056));
        StoreText(TextEnum.L00089, LookupText(2094));
        StoreText(TextEnum.L00090, LookupText(2194));
        StoreText(TextEnum.L00091, LookupText(2250));
        StoreText(TextEnum.L00092, LookupText(2262));
        StoreText(TextEnum.L00093, LookupText(2294));
        StoreText(TextEnum.L00094, LookupText(2350));
        StoreText(TextEnum.L00095, LookupText(2378));
        StoreText(TextEnum.L00096, LookupText(2406));
        StoreText(TextEnum.L00097, LookupText(2418));
        StoreText(TextEnum.L00098, LookupText(2430));
        StoreText(TextEnum.L00099, LookupText(2442));
        StoreText(TextEnum.L00100, LookupText(2454));
        StoreText(TextEnum.L00101, LookupText(2504));
        StoreText(TextEnum.L00102, LookupText(2534));
        StoreText(TextEnum.L00103, LookupText(2566));
        StoreText(TextEnum.L00104, LookupText(2640));
        StoreText(TextEnum.L00105, LookupText(2714));
        StoreText(TextEnum.L00106, LookupText(2804));
        StoreText(TextEnum.L00107, LookupText(2852));
        StoreText(TextEnum.L00108, LookupText(2886));
        StoreText(TextEnum.L00109, LookupText(2920));
        StoreText(TextEnum.L00110, LookupText(2986));
        StoreText(TextEnum.L00111, LookupText(3030));
        StoreText(TextEnum.L00112, LookupText(3046));
        StoreText(TextEnum.L00113, LookupText(3066));
        StoreText(TextEnum.L00114, LookupText(3090));
        StoreText(TextEnum.L00115, LookupText(3110));
        StoreText(TextEnum.L00116, LookupText(3122));
        StoreText(TextEnum.L00117, LookupText(3134));
        StoreText(TextEnum.L00118, LookupText(3156));
        StoreText(TextEnum.L00119, LookupText(3166));
        StoreText(TextEnum.L00120, LookupText(3228));
        StoreText(TextEnum.L00121, LookupText(3240));
        StoreText(TextEnum.L00122, LookupText(3252));
        StoreText(TextEnum.L00123, LookupText(3264));
        StoreText(TextEnum.L00124, LookupText(3280));
        StoreText(TextEnum.L00125, LookupText(3296));
        StoreText(TextEnum.L00126, LookupText(3312));
        StoreText(TextEnum.L00127, LookupText(3330));
        StoreText(TextEnum.L00128, LookupText(3386));
        StoreText(TextEnum.L00129, LookupText(3422));
        StoreText(TextEnum.L00130, LookupText(3506));
        StoreText(TextEnum.L00131, LookupText(3522));
        StoreText(TextEnum.L00132, LookupText(3534));
        StoreText(TextEnum.L00133, LookupText(3542));
        StoreText(TextEnum.L00134, LookupText(3590));
        StoreText(TextEnum.L00135, LookupText(3596));
        StoreText(TextEnum.L00136, LookupText(3608));
        StoreText(TextEnum.L00137, LookupText(3620));
        StoreText(TextEnum.L00138, LookupText(3632));
        StoreText(TextEnum.L00139, LookupText(3640));
        StoreText(TextEnum.L00140, LookupText(3684));
        StoreText(TextEnum.L00141, LookupText(3696));
        StoreText(TextEnum.L00142, LookupText(3722));
        StoreText(TextEnum.L00143, LookupText(3772));
        StoreText(TextEnum.L00144, LookupText(3800));
        StoreText(TextEnum.L00145, LookupText(3820));
        StoreText(TextEnum.L00146, LookupText(3888));
        StoreText(TextEnum.L00147, LookupText(3898));
        StoreText(TextEnum.L00148, LookupText(3910));
        StoreText(TextEnum.L00149, LookupText(3950));
        StoreText(TextEnum.L00150, LookupText(3962));
        StoreText(TextEnum.L00151, LookupText(3972));
        StoreText(TextEnum.L00152, LookupText(3984));
        StoreText(TextEnum.L00153, LookupText(3998));
        StoreText(TextEnum.L00154, LookupText(4018));
        StoreText(TextEnum.L00155, LookupText(4034));
        StoreText(TextEnum.L00156, LookupText(4108));
        StoreText(TextEnum.L00157, LookupText(4134));
        StoreText(TextEnum.L00158, LookupText(4146));
        StoreText(TextEnum.L00159, LookupText(4184));
        StoreText(TextEnum.L00160, LookupText(4222));
        StoreText(TextEnum.L00161, LookupText(4230));
        StoreText(TextEnum.L00162, LookupText(4242));
        StoreText(TextEnum.L00163, LookupText(4254));
        StoreText(TextEnum.L00164, LookupText(4268));
        StoreText(TextEnum.L00165, LookupText(4284));
        StoreText(TextEnum.L00166, LookupText(4294));
        StoreText(TextEnum.L00167, LookupText(4320));
        StoreText(TextEnum.L00168, LookupText(4344));
        StoreText(TextEnum.L00169, LookupText(4356));
        StoreText(TextEnum.L00170, LookupText(4400));
        StoreText(TextEnum.L00171, LookupText(4428));
        StoreText(TextEnum.L00172, LookupText(4440));
        StoreText(TextEnum.L00173, LookupText(4452));
        StoreText(TextEnum.L00174, LookupText(4472));
        StoreText(TextEnum.L00175, LookupText(4500));
        StoreText(TextEnum.L00176, LookupText(4522));
        StoreText(TextEnum.L00177, LookupText(4542));
        StoreText(TextEnum.L00178, LookupText(4556));
        StoreText(TextEnum.L00179, LookupText(4590));
        // Last of the pairs. After it returns, keyPair still holds 0 entries. A key added to
        // TextEnum gets no value unless a matching line is added here and StoreText actually
        // stores it.
        StoreText(TextEnum.L00180, LookupText(4608));
    }

    /// <summary>
    /// Empty, and all the data lives in static members, so an instance carries no state of its own.
    /// Creating one does trigger the static constructor first if it has not run yet.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public TextKeyValue()
    {
    }

    /// <summary>
    /// Returns null for any id, including zero, negative or repeated ids, and does no range check.
    /// The declared type is object, so a caller that wants a string must convert it: casting null
    /// to string succeeds and gives null, while calling ToString on the result would throw
    /// NullReferenceException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object LookupText(int id)
    {
        return null;
    }

    /// <summary>
    /// Returns at once without touching keyPair, so both the key and the value passed in are
    /// discarded. A body that used Dictionary.Add would throw ArgumentException on a repeated key,
    /// while the indexer would overwrite it. In either case it would also need to convert the
    /// object value to string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void StoreText(TextEnum key, object value)
    {
    }
}
