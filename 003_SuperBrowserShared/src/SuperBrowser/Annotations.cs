using System;

namespace SuperBrowser.Annotations
{
	/// <summary>
	/// 标记参数、返回值不为 null（供代码检查工具使用，无运行时作用）
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
