namespace VirtualFile.Interface.ResultContext
{
    public interface IValidateDataResultContext : IResultContext
    {
        /// <summary>
        /// Reports whether the range starting at offset, of length bytes, is valid.
        /// </summary>
        void ReturnValidationResult(long offset, long length, bool valid);

        bool IsValid { get; set; }
    }
}
