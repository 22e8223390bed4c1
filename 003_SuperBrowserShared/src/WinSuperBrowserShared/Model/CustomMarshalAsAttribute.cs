using System;

namespace WinSuperBrowserShared.Model
{
    /// <summary>
    /// Carries either a fixed SizeConst or the name of a SizeField; nothing here enforces which.
    /// </summary>
    public sealed class CustomMarshalAsAttribute : Attribute
    {
        public int SizeConst;
        public string SizeField;

        public CustomMarshalAsAttribute()
        {
        }
    }
}
