using Newtonsoft.Json;

namespace NoticeShared
{
	public static class JsonConvertBuilder
	{
		/// <summary>
		/// Uses default Newtonsoft settings: null members are written and names keep their C#
		/// casing.
		/// </summary>
		public static string JsonSerialize<T>(T value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
