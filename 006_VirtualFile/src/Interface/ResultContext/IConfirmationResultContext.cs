namespace VirtualFile.Interface.ResultContext
{
    public interface IConfirmationResultContext : IResultContext
    {
        void ReturnConfirmationResult();

        void ReturnErrorResult();
    }
}
